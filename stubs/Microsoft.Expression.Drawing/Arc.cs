// Stand-in for Microsoft.Expression.Drawing's Arc shape (not available): a pie segment between
// StartAngle and EndAngle (degrees, clockwise from the top) filling the shape's bounds.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]

namespace Microsoft.Expression.Shapes
{
    public class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle",
            typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register("EndAngle",
            typeof(double), typeof(Arc), new FrameworkPropertyMetadata(90d, FrameworkPropertyMetadataOptions.AffectsRender));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double rx = RenderSize.Width / 2, ry = RenderSize.Height / 2;
                var center = new Point(rx, ry);
                Func<double, Point> at = a => new Point(rx + rx * Math.Sin(a * Math.PI / 180), ry - ry * Math.Cos(a * Math.PI / 180));
                double sweep = EndAngle - StartAngle;
                // Unlike the library's Arc, this stub has no ArcThickness or ArcThicknessUnit, so
                // it always draws a closed wedge from the centre and never a ring-shaped band.
                var figure = new PathFigure { StartPoint = center, IsClosed = true };
                figure.Segments.Add(new LineSegment(at(StartAngle), true));
                figure.Segments.Add(new ArcSegment(at(EndAngle), new Size(rx, ry), 0, Math.Abs(sweep) > 180,
                    sweep >= 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true));
                var geometry = new PathGeometry();
                geometry.Figures.Add(figure);
                return geometry;
            }
        }
    }
}

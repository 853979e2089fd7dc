/*
 * Draws its content in code: a 24 by 24 dashed ellipse whose RenderTransform is the
 * RotateTransform field. Changing IsAnimated starts or stops an endless one-second turn from 0 to
 * 360 degrees on that transform's Angle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace DLPConsoleWPF.Dialogs
{
    /// <summary>
    /// A busy indicator: a dashed ring that turns while IsAnimated is set.
    /// </summary>
    public class Spinner : UserControl
    {
        public static readonly DependencyProperty IsAnimatedProperty =
            DependencyProperty.Register("IsAnimated", typeof(bool), typeof(Spinner), new PropertyMetadata(false, OnIsAnimatedChanged));

        /// <summary>
        /// One transform per instance is shared by the ellipse and the change callback, which
        /// animates it.
        /// </summary>
        private readonly RotateTransform _rotation = new RotateTransform();

        public Spinner()
        {
            Width = 24;
            Height = 24;
            // An origin of 0.5, 0.5 turns the ring about its centre and not its top-left corner.
            Content = new Ellipse
            {
                Stroke = Brushes.SteelBlue,
                StrokeThickness = 3,
                StrokeDashArray = new DoubleCollection { 3, 2 },
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = _rotation
            };
        }

        public bool IsAnimated
        {
            get { return (bool)GetValue(IsAnimatedProperty); }
            set { SetValue(IsAnimatedProperty, value); }
        }

        private static void OnIsAnimatedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var spinner = (Spinner)d;
            var animation = (bool)e.NewValue
                                ? new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1))) { RepeatBehavior = RepeatBehavior.Forever }
                                : null;
            // Passing null removes the animation, so Angle falls back to its base value of 0.
            spinner._rotation.BeginAnimation(RotateTransform.AngleProperty, animation);
        }
    }
}

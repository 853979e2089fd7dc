/*
 * Draws a pie chart on the Root canvas from label/count pairs. SetData replaces the point
 * collection and redraws through ReGenerateChart and GenerateArcs, which build one Arc per point
 * and chain each arc's start angle from the previous arc's end angle. Clicking an arc sets
 * SelectedItem, and its change callback resets every activated arc and then pushes out the arc
 * whose label matches, using scale and translate animations. Each animation registers a randomly
 * built name for its target and stores its storyboard in Resources; both are removed when the
 * storyboard completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Microsoft.Expression.Shapes;
using System.Collections.ObjectModel;
using System.Windows.Media.Animation;
using DLPConsoleWPF.Screens;

namespace DLPConsoleWPF.Controls
{
    /// <summary>
    /// Interaction logic for DLPPieChart.xaml
    /// </summary>
    public partial class DLPPieChart : UserControl
    {

        /// <summary>
        /// Distance in pixels that a selected arc moves along the bisector of its angle.
        /// </summary>
        private const int TRANSLATE_MULTIPLIER = 10;

        /// <summary>
        /// Holds a single zero-valued point until SetData clears the collection.
        /// </summary>
        private ObservableCollection<PieDataPoint> _data = new ObservableCollection<PieDataPoint>
        {    
            new PieDataPoint
            {
                NumericValue = 0,
                TextValue = ""
            }
        };

        /// <summary>
        /// Shared generator that adds a random part to registered names and resource keys so
        /// repeated animations on the same object do not collide.
        /// </summary>
        Random r = new Random();
        public DLPPieChart()
        {
            InitializeComponent();
        }

        #region Dependency Properties

        /// <summary>
        /// Read only while GenerateArcs runs, so a change applies from the next redraw.
        /// </summary>
        public static readonly DependencyProperty ShowAnimationProperty = DependencyProperty.Register("ShowAnimation", typeof(bool), typeof(DLPPieChart), new UIPropertyMetadata(true));

        public bool ShowAnimation
        {
            get { return (bool)GetValue(ShowAnimationProperty); }
            set { SetValue(ShowAnimationProperty, value); }
        }

        /// <summary>
        /// Copied into each point's ValueType on every redraw; the default is "Hits:".
        /// </summary>
        public static readonly DependencyProperty TooltipValuesNameProperty = DependencyProperty.Register("TooltipValuesName", typeof(string), typeof(DLPPieChart), new UIPropertyMetadata("Hits:"));

        public string TooltipValuesName
        {
            get { return (string)GetValue(TooltipValuesNameProperty); }
            set { SetValue(TooltipValuesNameProperty, value); }
        }


        /// <summary>
        /// Angles chain through the loop: with values 1 and 3 the total is 4, the first arc spans 0
        /// to 90, and the second gets StartAngle 90 and ends at 90 + 270 = 360.
        /// </summary>
        private void GenerateArcs()
        {
            Root.Children.Clear(); //removes all segments - cleans before redrawing
            // Enumerable.Sum over int is checked, so values whose sum exceeds int.MaxValue throw
            // OverflowException here.
            int totalValue = _data.Sum(x => x.NumericValue); //gets total

            if(totalValue==0)
            {
                NoDataBorder.Visibility = Visibility.Visible;
            }else
            {
                NoDataBorder.Visibility = Visibility.Collapsed;
            }

            for (int i = 0; i < _data.Count; i++) //loop over all data items
            {
                // Must come before EndAngle is read below, because EndAngle is derived from
                // Percent, which divides by TotalValue.
                _data[i].TotalValue = totalValue; //sets total to each segment (required as we need to calculate % of part)
                _data[i].ValueType = TooltipValuesName; //sets the type name
                Arc arc = new Arc(); //new segment
                arc.StartAngle = _data[i].StartAngle;
                arc.EndAngle = _data[i].EndAngle;
                // Zero-valued points still get an arc, which keeps palette indexes aligned with
                // point positions.
                if (_data[i].NumericValue == 0)
                {
                    arc.Visibility = Visibility.Collapsed; //doesn't show empty segment
                }
                 Color solidColor = PaletteHelper.GetColor(i);
                // Same palette colour at alpha 200, so the radial gradient runs from a translucent
                // centre to a solid edge.
                Color clearColor = new Color() { A = 200, R = solidColor.R, G = solidColor.G, B = solidColor.B };
                arc.Fill = new RadialGradientBrush(clearColor, solidColor);//sets back color
                // The click handler and the selection callback read the point back from
                // DataContext.
                arc.DataContext = _data[i];
                Root.Children.Add(arc); //adds segment to root
                if (ShowAnimation)
                {
                    // Animates EndAngle from the arc's start to its end over 1000 ms, so the
                    // segment grows from zero width.
                    CreateAndRunDoubleAnimation(arc, Arc.EndAngleProperty, _data[i].StartAngle, _data[i].EndAngle, 1000);//shows 'growing' animation of the pie
                }
                // The last point has no successor to update.
                if (_data.Count > i + 1)
                {
                    _data[i + 1].StartAngle = _data[i].EndAngle; //sets start angle because it depends on the angle of the previous segment
                }
            }
        }

        /// <summary>
        /// Registered as a nullable pair, but the CLR property exposes a plain pair, so an unset
        /// value reads as a pair with a null key and 0.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(Nullable<KeyValuePair<string, int>>), typeof(DLPPieChart), new UIPropertyMetadata(new PropertyChangedCallback(SelectedChanged)));

        public KeyValuePair<string, int> SelectedItem
        {
            get { return ((KeyValuePair<string, int>?)GetValue(SelectedItemProperty)).GetValueOrDefault(); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private static void SelectedChanged(DependencyObject o, DependencyPropertyChangedEventArgs ea)
        {
            // Ignores anything that is not a DLPPieChart receiving a string/int pair.
            if (o == null || !(o is DLPPieChart) || ea.NewValue == null || !(ea.NewValue is KeyValuePair<string, int>))
                return;
            DLPPieChart thiss = o as DLPPieChart;
            if (ea.NewValue == ea.OldValue) //do not fire selection sequence if user clicks on already selected item
                return;
            var txtVal = ((KeyValuePair<string, int>)ea.NewValue).Key;
            // Clearing runs first, so an empty or null key such as EMPTY_KVP only deselects.
            ClearSelection(thiss.Root); //removes all selections
            if (!string.IsNullOrEmpty(txtVal))
            {
                foreach (Arc obj in thiss.Root.Children)
                {
                    // Stops at the first matching label, so with duplicate labels only the first
                    // arc is selected; the foreach cast requires Root to hold only Arcs.
                    if (obj.DataContext != null && (obj.DataContext as PieDataPoint).TextValue.Equals(txtVal))
                    {
                        //the item found, activate
                        thiss.ActivateArc(obj);
                        (obj.DataContext as PieDataPoint).IsSelected = true;
                        break;
                    }
                }
            }
        }

        private static readonly SolidColorBrush whiteBrush = new SolidColorBrush(Colors.White);
        /// <summary>
        /// Colour with alpha 1 and zero RGB, used for the wide stroke of a selected arc.
        /// </summary>
        private static readonly SolidColorBrush transparentBrush = new SolidColorBrush(new Color() { A = 1 });

        /// <summary>
        /// Recognises activated arcs by the TransformGroup that ActivateArc assigns; arcs without
        /// one keep their stroke and IsSelected value.
        /// </summary>
        private static void ClearSelection(Canvas root)
        {
            foreach (Arc arc in root.Children)
            {
                TransformGroup tg = arc.RenderTransform as TransformGroup;
                if (tg != null)
                {
                    tg.Children.Clear();
                    (arc.DataContext as PieDataPoint).IsSelected = false;
                    arc.StrokeThickness = 2d;
                    arc.Stroke = whiteBrush;
                }
            }
        }

        /// <summary>
        /// Default pair with a null key; assigning it makes SelectedChanged clear the selection
        /// without selecting anything.
        /// </summary>
        private static readonly KeyValuePair<string, int> EMPTY_KVP = new KeyValuePair<string, int>();
        /// <summary>
        /// Toggles selection: clicking a selected arc deselects it, and clicking any other arc
        /// selects its label and value.
        /// </summary>
        private void _MouseClick(object sender, MouseEventArgs e)
        {
            Arc arc = sender as Arc;
            PieDataPoint arcDataContext = arc.DataContext as PieDataPoint;
            if (arcDataContext.IsSelected)
                SelectedItem = EMPTY_KVP;
            else
                SelectedItem = new KeyValuePair<string, int>(arcDataContext.TextValue, arcDataContext.NumericValue);
        }

        private void ActivateArc(Arc arc)
        {

            // Midpoint angle in degrees; the offset becomes (10·sin a, −10·cos a), so an arc from
            // 0 to 90 gives a = 45 and moves about (7.07, −7.07).
            double pushAngle = (arc.EndAngle + arc.StartAngle) / 2;
            double yTranslation = -Math.Sin(pushAngle * Math.PI / 180);
            double xTranslation = Math.Cos(pushAngle * Math.PI / 180);
            double yTranslationMin = xTranslation * -TRANSLATE_MULTIPLIER;
            double xTranslationMin = yTranslation * -TRANSLATE_MULTIPLIER;
            // Replaces any earlier render transform, so reactivating an arc starts again from
            // scale 1 and offset 0.
            TransformGroup grp = new TransformGroup();
            ScaleTransform sTransf = new ScaleTransform(1, 1); //в случае если не требуется animate, то надо просто задать тут XY
            TranslateTransform tTransf = new TranslateTransform();
            grp.Children.Add(sTransf);
            grp.Children.Add(tTransf);
            arc.RenderTransform = grp;
            // A wide, nearly invisible stroke enlarges the selected arc's outline.
            arc.StrokeThickness = 18d;
            arc.Stroke = transparentBrush;
            // Scale to 110% on both axes and the translation run at the same time over 500 ms.
            CreateAndRunAnimation(sTransf, ScaleTransform.ScaleXProperty, 1, 1.1, 500);
            CreateAndRunAnimation(sTransf, ScaleTransform.ScaleYProperty, 1, 1.1, 500);
            CreateAndRunAnimation(tTransf, TranslateTransform.XProperty, 0, xTranslationMin, 500);
            CreateAndRunAnimation(tTransf, TranslateTransform.YProperty, 0, yTranslationMin, 500);
        }

        private void _MouseEnter(object sender, MouseEventArgs e)
        {
            Arc arc = sender as Arc;
            if (arc != null)
            {
                arc.Effect = new DropShadowEffect() { ShadowDepth = 5, BlurRadius = 3, Color = Colors.DimGray };
                // Raises the hovered arc above its neighbours so the shadow is not covered;
                // _MouseLeave resets it to 0.
                arc.SetValue(Canvas.ZIndexProperty, 999);
            }
        }

        /// <summary>
        /// New points start at StartAngle 0, so the first arc begins at 0; an empty list gives a
        /// zero total, which shows NoDataBorder.
        /// </summary>
        public void SetData(List<KeyValuePair<string, int>> data)
        {
            _data.Clear();
            foreach (var dataPoint in data)
            {
                _data.Add(new PieDataPoint() { NumericValue = dataPoint.Value, TextValue = dataPoint.Key, IsSelected = false });
            }
            ReGenerateChart();
        }

        /// <summary>
        /// Public entry point that redraws from the current points, for example after ShowAnimation
        /// or TooltipValuesName changes.
        /// </summary>
        public void ReGenerateChart()
        {
            GenerateArcs();
        }

        private void _MouseLeave(object sender, MouseEventArgs e)
        {
            Arc arc = sender as Arc;
            arc.Effect = null;
            arc.SetValue(Canvas.ZIndexProperty, 0);
        }

        /// <summary>
        /// Storyboard.SetTargetName resolves the target through this control's name scope, so the
        /// element is registered under a generated name first; RegisterName and Resources.Add both
        /// throw if the generated name or key already exists.
        /// </summary>
        private Storyboard CreateAndRunDoubleAnimation(FrameworkElement element, DependencyProperty property, double startValue, double finishvalue, int durationMS, bool isAnonimous = true)
        {
            string elementName = "";
            if (isAnonimous)
            {
                elementName = "transform" + element.GetHashCode().ToString() + r.Next().ToString();
                RegisterName(elementName, element);
            }
            else
                elementName = element.Name;
            Storyboard storyboard = new Storyboard();
            Storyboard.SetTargetName(storyboard, elementName);
            Storyboard.SetTargetProperty(storyboard, new PropertyPath(property));
            string storyboardName = elementName + r.Next() + storyboard.GetHashCode().ToString();
            Resources.Add(storyboardName, storyboard);
            // HoldEnd keeps the final value after the animation ends, and PowerEase in EaseOut
            // mode slows the motion near the end.
            storyboard.Children.Add(new DoubleAnimation(startValue, finishvalue, new Duration(new TimeSpan(0, 0, 0, 0, durationMS)), FillBehavior.HoldEnd) { EasingFunction = new PowerEase() { EasingMode = EasingMode.EaseOut } });
            storyboard.Begin();
            storyboard.Completed += (sndr, evtArgs) => {
                Resources.Remove(storyboardName);
                UnregisterName(elementName);
            };
            return storyboard;
        }

        /// <summary>
        /// Same scheme for a Transform, which has no Name of its own, so it is always registered
        /// under a generated name.
        /// </summary>
        private Storyboard CreateAndRunAnimation(Transform transform, DependencyProperty property, double startValue, double finishvalue, int durationMS)
        {
            string transName = "transform" + transform.GetHashCode().ToString() + r.Next().ToString();
            RegisterName(transName, transform);
            Storyboard storyboard = new Storyboard();
            Storyboard.SetTargetName(storyboard, transName);
            Storyboard.SetTargetProperty(storyboard, new PropertyPath(property));
            string storyboardName = transName + r.Next() + storyboard.GetHashCode().ToString();
            Resources.Add(storyboardName, storyboard);
            storyboard.Children.Add(new DoubleAnimation(startValue, finishvalue, new Duration(new TimeSpan(0, 0, 0, 0, durationMS)), FillBehavior.HoldEnd) { EasingFunction = new PowerEase() { EasingMode = EasingMode.EaseOut } });
            storyboard.Begin();
            storyboard.Completed += (sndr, evtArgs) => {
                Resources.Remove(storyboardName);
                UnregisterName(transName);
            };
            return storyboard;
        }
        #endregion

    }


    /// <summary>
    /// Data structure to hold all information about data point
    /// </summary>
    public class PieDataPoint
    {
        #region Members
        private int _numericValue;
        private string _textValue;
        private bool _isSelected;
        private double _startAngle;
        private string _valueType = "Hits:";
        #endregion
        #region Properties
        public int NumericValue
        {
            get { return _numericValue; }
            set { _numericValue = value; }
        }
        public string TextValue
        {
            get { return _textValue; }
            set { _textValue = value; }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }
        public double StartAngle
        {
            get { return _startAngle; }
            set { _startAngle = value; }
        }
        /// <summary>
        /// Derived rather than stored: for a quarter share starting at 90, this gives 90 + 90 =
        /// 180.
        /// </summary>
        public double EndAngle
        {
            get { return StartAngle + CirclePart; }
        }
        public string ValueType
        {
            get { return _valueType; }
            set { _valueType = value; }
        }

        /// <summary>
        /// With a zero total this sets TotalValue to 1 as a side effect, so Percent equals
        /// NumericValue; for a zero value that is 0.
        /// </summary>
        public double Percent
        {
            get
            {
                if (TotalValue == 0)
                    TotalValue = 1;
                return (double)NumericValue / (double)TotalValue;
            }
        }
        public string NumericFormattedValue
        {
            // The "#.##" format prints nothing for zero, so 0 of 4 shows "0 (%)", while 1 of 3
            // shows "1 (33.33%)".
            get { return string.Format("{0} ({1:#.##}%)", NumericValue, Percent * 100); }
        }
        public double CirclePart
        {
            // Degrees of the circle for this point, for example 1 of 4 gives 90.
            get { return 360 * Percent; }
        }
        #endregion
        /// <summary>
        /// Set by GenerateArcs on each redraw and read by Percent.
        /// </summary>
        public int TotalValue { get; set; }
        public System.Windows.Media.Color BackColor { get; set; }
        public int Index { get; set; }
    }    
}

/*
 * A horizontal slider that lets the user pick one value from the Data list. It draws a row of bar
 * section images between a left and a right end element, with a thumb that can be dragged.
 * CurrentIndex and CurrentValue keep each other in step through their change callbacks, and each
 * accepted change moves the thumb and calls OnHitFilterSliderValueChanged. Dragging only updates
 * PreviewValue; the index is set, and the thumb snapped, when the mouse button is released.
 * DataChanged rebuilds the sections and works out stepSize, so it runs again whenever Data or
 * ExplicitWidth changes, because every thumb position is derived from stepSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DLPConsoleWPF.Controls
{
    /// <summary>
    /// Tells the new hit threshold once the user has picked it.
    /// </summary>
    public delegate void OnHitFilterSliderValueChanged(int value);

    public partial class HitFilterSlider : UserControl
    {
        public HitFilterSlider()
        {
            this.InitializeComponent();
            // WPF raises no change callback for a property's default value. The sections for the
            // default Data list are therefore built here by calling DataChanged directly, after
            // InitializeComponent has created barPanel and the end elements.
            DataChanged(this, new DependencyPropertyChangedEventArgs(DataProperty, this.Data, this.Data));
        }

        /// <summary>
        /// Called with the newly chosen value from CurValueChanged, and only when the value
        /// actually changed; when it is null, the change is not reported.
        /// </summary>
        public OnHitFilterSliderValueChanged OnHitFilterSliderValueChanged { get; set; }

        #region CurrentIndex

        public static readonly DependencyProperty CurrentIndexProperty = DependencyProperty.Register(
            "CurrentIndex",
            typeof(int),
            typeof(HitFilterSlider),
            new UIPropertyMetadata(default(int), IndexChanged));

        public int CurrentIndex
        {
            get
            {
                return (int)GetValue(CurrentIndexProperty);
            }
            set
            {
                SetValue(CurrentIndexProperty, value);                
            }
        }

        /// <summary>
        /// Moves the thumb to the index's position and sets CurrentValue to the matching entry of
        /// Data. An index below 0 or past the last entry is treated as 0, so the first value is
        /// shown. CurValueChanged sets CurrentIndex back, and the old-versus-new check in both
        /// callbacks stops them from calling each other endlessly.
        /// </summary>
        public static void IndexChanged(DependencyObject o, DependencyPropertyChangedEventArgs p)
        {
            if ((int)p.OldValue != (int)p.NewValue)
            {
                HitFilterSlider control = o as HitFilterSlider;
                int newInt = (int)p.NewValue;
                if (newInt < 0 || newInt > (control.Data.Count() - 1))
                {
                    newInt = 0;
                }

                control.CurrentOffset = control.GetPositionOffset(newInt);
                control.CurrentValue = control.Data.ToArray()[newInt];
            }
        }

        #endregion CurrentIndex

        #region SectionCount

        /// <summary>
        /// Holds the number of values in Data and is set by DataChanged; GetNearestIndex and
        /// WorkWidth rely on it. The default of 5 matches the length of the default Data list.
        /// </summary>
        public static readonly DependencyProperty SectionCountProperty = DependencyProperty.Register(
            "SectionCount",
            typeof(int),
            typeof(HitFilterSlider),
            new UIPropertyMetadata(5));

        public int SectionCount
        {
            get { return (int)GetValue(SectionCountProperty); }
            set { SetValue(SectionCountProperty, value); }
        }

        #endregion SectionCount

        #region ActualValue

        public static readonly DependencyProperty CurrentValueProperty = DependencyProperty.Register(
            "CurrentValue",
            typeof(int),
            typeof(HitFilterSlider),
            new UIPropertyMetadata(CurValueChanged));

        public int CurrentValue
        {
            get
            {
                return (int)GetValue(CurrentValueProperty);
            }
            set
            {
                SetValue(CurrentValueProperty, value);
            }
        }

        /// <summary>
        /// Brings CurrentIndex and PreviewValue in line with the new value and reports it through
        /// the delegate. A value that is not in Data gives IndexOf a result of -1, which
        /// IndexChanged maps to index 0.
        /// </summary>
        public static void CurValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs p)
        {
            if ((int)p.OldValue != (int)p.NewValue)
            {
                HitFilterSlider control = o as HitFilterSlider;
                int newRatio = (int)p.NewValue;
                control.CurrentIndex = control.Data.ToList().IndexOf(newRatio);
                control.PreviewValue = newRatio;

                if (control.OnHitFilterSliderValueChanged != null)
                {
                    control.OnHitFilterSliderValueChanged(newRatio);
                }
            }
        }

        #endregion ActualValue

        #region Data

        /// <summary>
        /// Defaults to five thresholds from 1 to 100; the order of the list is the left-to-right
        /// order of the slider positions.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
            "Data",
            typeof(IEnumerable<int>),
            typeof(HitFilterSlider),
            new UIPropertyMetadata(new List<int>() { 1, 10, 25, 50, 100 }, DataChanged));

        public IEnumerable<int> Data
        {
            get 
            {
                return (IEnumerable<int>)GetValue(DataProperty);
            }
            set
            {
                SetValue(DataProperty, value);
            }
        }

        /// <summary>
        /// Rebuilds the bar with one image per gap between values, so five values give four
        /// sections. Each image's Tag holds i, so clicking section i selects index i.
        /// </summary>
        public static void DataChanged(DependencyObject o, DependencyPropertyChangedEventArgs p)
        {
            HitFilterSlider control = o as HitFilterSlider;
            control.barPanel.Children.Clear();

            // The list is taken from the event args rather than from control.Data, which is why
            // the constructor and ExplicitWidthChanged pass the current Data as the new value.
            IEnumerable<int> data = p.NewValue as IEnumerable<int>;
            int steps = data.Count();
            
            if (control.ExplicitWidth != null)
            {
                // The width between the end images is split across steps - 1 gaps. Example:
                // ExplicitWidth 200, end images 10 each, 5 values: (200 - 20) / 4 = 45 per step.
                // With fewer than 2 values the divisor is zero or negative.
                control.stepSize = (control.ExplicitWidth.Value - control.leftElement.ActualWidth - control.rightElement.ActualWidth) / (steps - 1);
            }
            else
            {
                // Without an explicit width, each step is a fixed 15 pixels, so the bar grows with
                // the number of values.
                control.stepSize = 15;
            }

            for (int i = 1; i < steps; i++)
            {
                Image image = new Image();
                string uri = @"pack://application:,,,/Resources/HitSlider/HitSliderBarSection.png";
                image.Tag = i;
                image.Source = new ImageSourceConverter().ConvertFromString(uri) as ImageSource;
                image.MouseLeftButtonDown += (o as HitFilterSlider).barItem_MouseLeftButtonDown;
                image.Margin = new Thickness(0);
                if (i == steps - 1)
                {
                    if (control.ExplicitWidth != null)
                    {                        
                        var actualWidth = control.ExplicitWidth.Value - control.leftElement.ActualWidth - control.rightElement.ActualWidth;
                        // The last section takes whatever width remains after steps - 1 full
                        // steps. Example: 45 + (180 - 45 * 4) = 45.
                        var width = control.stepSize + (actualWidth - control.stepSize * (steps - 1));

                        // Widths are kept at 1 or more because Image.Width does not accept
                        // negative values, and a small ExplicitWidth can make the computed width
                        // zero or negative.
                        image.Width = width > 0 ? width : 1;
                    }
                    else
                    {
                        image.Width = control.stepSize > 0 ? control.stepSize : 1;
                    }
                }
                else
                {
                    image.Width = control.stepSize > 0 ? control.stepSize : 1;
                }
                control.barPanel.Children.Add(image);
            }

            // Kept equal to the number of values, so GetNearestIndex and the drag limits cover
            // every entry.
            control.SectionCount = steps;
        }

        #endregion Data

        #region ExplicitWidth

        public static readonly DependencyProperty ExplicitWidthProperty = DependencyProperty.Register(
            "ExplicitWidth",
            typeof(int?),
            typeof(HitFilterSlider),
            new UIPropertyMetadata(null, ExplicitWidthChanged));

        public int? ExplicitWidth
        {
            get 
            {
                return (int?)GetValue(ExplicitWidthProperty);
            }
            set 
            {
                SetValue(ExplicitWidthProperty, value);
            }
        }

        /// <summary>
        /// The step width depends on ExplicitWidth, so any change rebuilds the sections using the
        /// current Data.
        /// </summary>
        public static void ExplicitWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs p)
        {
            var obj = o as HitFilterSlider;

            if (obj != null)
            {
                DataChanged(o, new DependencyPropertyChangedEventArgs(DataProperty, obj.Data, obj.Data));
            }
        }

        #endregion ExplicitWidth

        #region PreviewValue

        /// <summary>
        /// The value under the thumb while it is being dragged. It changes on every move, whereas
        /// CurrentValue and the delegate change only when the button is released.
        /// </summary>
        public static readonly DependencyProperty PreviewValueProperty = DependencyProperty.Register(
            "PreviewValue",
            typeof(int),
            typeof(HitFilterSlider),
            new UIPropertyMetadata(0));

        public int PreviewValue
        {
            get
            {
                return (int)GetValue(PreviewValueProperty);
            }
            set
            {
                SetValue(PreviewValueProperty, value);
            }
        }

        #endregion PreviewValue

        /// <summary>
        /// Capturing the mouse keeps mouse moves coming to the thumb while the button is held.
        /// Grid_MouseMove checks this capture to tell that a drag is in progress.
        /// </summary>
        private void dragThumb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.dragThumb.CaptureMouse();
            e.Handled = true;
        }

        /// <summary>
        /// Snaps the thumb to the nearest position before setting the index. The offset is set
        /// explicitly because assigning CurrentIndex its current value raises no callback, which
        /// would leave the thumb between two positions.
        /// </summary>
        private void dragThumb_MouseUp(object sender, MouseButtonEventArgs e)
        {
            int val = this.GetNearestIndex(this.currentOffset);
            this.CurrentOffset = this.GetPositionOffset(val);
            this.CurrentIndex = val;

            this.dragThumb.ReleaseMouseCapture();

            e.Handled = true;
        }

        #region OffsetRatio

        /// <summary>
        /// The x position of the first value: the width of the left end element plus the scale
        /// panel's left margin.
        /// </summary>
        private int LeftOffset
        {
            get
            {
                return (int)(leftElement.ActualWidth + scalePanel.Margin.Left);
            }
        }

        private int ThumbCenterOffset
        {
            get 
            {
                return (int)(this.dragThumb.ActualWidth / 2);
            }
        }

        /// <summary>
        /// The pixel span of all steps, used as the right limit while dragging. Example: a stepSize
        /// of 15 and 5 sections give 75.
        /// </summary>
        private int WorkWidth
        {
            get 
            {
                return (int)(stepSize * SectionCount);
            }
        }

        /// <summary>
        /// The left margin last given to the thumb, in pixels.
        /// </summary>
        private int currentOffset;

        /// <summary>
        /// Walks pairs of neighbouring positions from the left and returns the first index that is
        /// strictly closer to the offset than the next one. A tie goes to the right, and an offset
        /// that passes every pair gives the last index. Example with positions 4, 19, 34, 49, 64
        /// and offset 27: 8 from 19 versus 7 from 34 goes on, then 7 from 34 versus 22 from 49
        /// returns 2. Fewer than two sections give 0.
        /// </summary>
        private int GetNearestIndex(int offset)
        {
            int tmpIndex = 0;
            for (int i = 1; i < SectionCount; i++)
            {                
                int a = GetPositionOffset(i - 1);
                int b = GetPositionOffset(i);

                if (Math.Abs(offset - a) < (Math.Abs(offset - b)))
                {
                    return (i - 1);
                }

                tmpIndex = i;
            }

            return tmpIndex;
        }

        /// <summary>
        /// The left margin that centres the thumb on a value's position, truncated to int. Example:
        /// a left element 10 wide, no panel margin, a thumb 12 wide and a stepSize of 15 give index
        /// 2 the margin 10 - 6 + 30 = 34.
        /// </summary>
        public int GetPositionOffset(int index)
        {
            return (int)
            (
                this.LeftOffset +
                - ThumbCenterOffset +
                stepSize * index
            );
        }

        /// <summary>
        /// Setting this moves the thumb by rewriting only the left side of its margin; the other
        /// three sides are kept.
        /// </summary>
        public int CurrentOffset
        {
            get 
            {
                return this.currentOffset;
            }
            set 
            {
                this.currentOffset = value;
                var dragThumbMargin = dragThumb.Margin;
                dragThumb.Margin = new Thickness(currentOffset, dragThumbMargin.Top, dragThumbMargin.Right, dragThumbMargin.Bottom);
            }
        }

        #endregion OffsetRatio

        /// <summary>
        /// While the thumb holds the mouse capture, it follows the pointer. Past either limit it is
        /// pinned to the first or last position, and the preview shows the first or last value.
        /// </summary>
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragThumb.IsMouseCaptured)
            {
                Point p = e.GetPosition(root);
                if (p.X < this.LeftOffset)
                {
                    this.CurrentOffset = this.GetPositionOffset(0);
                    this.PreviewValue = this.Data.First();
                    return;
                }                
                else if (p.X > WorkWidth)
                {
                    this.CurrentOffset = this.GetPositionOffset(this.SectionCount - 1);
                    this.PreviewValue = this.Data.Last();
                    return;
                }
                else
                {
                    // Centres the thumb on the pointer and previews the value whose position is
                    // nearest to it.
                    this.CurrentOffset = (int)p.X - ThumbCenterOffset;
                    this.PreviewValue = this.Data.ToList()[this.GetNearestIndex(this.CurrentOffset)];
                }
            }
            e.Handled = true;
        }
        /// <summary>
        /// The distance in pixels between neighbouring values; it starts at 15 and is recomputed by
        /// DataChanged.
        /// </summary>
        private double stepSize = 15;

        private void leftElement_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.CurrentIndex = 0;
            e.Handled = true;
        }

        private void rightElement_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Goes through IndexChanged, so the thumb position and CurrentValue follow the new
            // index.
            this.CurrentIndex = Data.Count() - 1;
            e.Handled = true;
        }

        private void barItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var panelItem = sender as Image;
            this.CurrentIndex = Convert.ToInt32(panelItem.Tag);
            e.Handled = true;
        }

        /// <summary>
        /// The arrow keys move one value at a time; an index pushed out of range is handled by
        /// IndexChanged, which shows the first value.
        /// </summary>
        private void userControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Left)
            {
                this.CurrentIndex--;
            }
            if (e.Key == System.Windows.Input.Key.Right)
            {
                this.CurrentIndex++;
            }
        }
    }
}

/*
 * Defines a WPF user control whose state is three dependency properties: a count, a circle brush
 * and a flag for showing a zero count. Each is exposed through a CLR property that only calls
 * GetValue or SetValue, so bindings, styles and code all read and write the same stored value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DLPConsoleWPF
{
    public partial class CounterNotificationControl : UserControl
    {
        /// <summary>
        /// Registered with a default of 0, so a new control reports Value as 0 until something sets
        /// it.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value",
                                        typeof(int),
                                        typeof(CounterNotificationControl),
                                        new UIPropertyMetadata(0));

        /// <summary>
        /// The default brush is held in shared metadata, so every instance that never sets
        /// CircleColor uses the same DarkRed brush object.
        /// </summary>
        public static readonly DependencyProperty CircleColorProperty =
            DependencyProperty.Register("CircleColor",
                                        typeof(Brush),
                                        typeof(CounterNotificationControl),
                                        new UIPropertyMetadata(new SolidColorBrush(Colors.DarkRed)));

        public static readonly DependencyProperty ZeroValueVisibleProperty =
            DependencyProperty.Register("ZeroValueVisible",
                                        typeof(bool),
                                        typeof(CounterNotificationControl),
                                        new UIPropertyMetadata(false));

        public CounterNotificationControl()
        {
            // Loads the control's XAML-defined content; it must run before any named child element
            // is touched.
            InitializeComponent();
        }

        /// <summary>
        /// Keep these wrappers free of extra logic, because WPF bindings can call GetValue and
        /// SetValue directly and skip them.
        /// </summary>
        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public Brush CircleColor
        {
            get { return (Brush)GetValue(CircleColorProperty); }
            set { SetValue(CircleColorProperty, value); }
        }

        public bool ZeroValueVisible
        {
            get { return (bool)GetValue(ZeroValueVisibleProperty); }
            set { SetValue(ZeroValueVisibleProperty, value); }
        }
    }
}


namespace DLPConsoleWPF.Controls
{
    /// <summary>
    /// Interaction logic for HelpButton.xaml
    /// </summary>
    public partial class HelpButton
    {
        public HelpButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Falls back to "help_default" when no key is set.
        /// </summary>
        public string HelpKey
        {
            get { return (string)GetValue(HelpKeyProperty); }
            set { SetValue(HelpKeyProperty, value); }
        }

        // Using a DependencyProperty as the backing store for HelpKey.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty HelpKeyProperty = System.Windows.DependencyProperty.Register("HelpKey", typeof(string), typeof(HelpButton), new System.Windows.UIPropertyMetadata("help_default"));

        private void Help_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HelpLinksManager.Instance.InvokeLink(HelpKey, this);
            // Marking the event handled stops the click from bubbling to ancestor handlers, so a
            // button placed inside a clickable row or header does not also trigger that parent's
            // action.
            e.Handled = true;
        }
    }
}

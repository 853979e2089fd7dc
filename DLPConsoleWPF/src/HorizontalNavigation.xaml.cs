using System.Windows.Controls;

namespace DLPConsoleWPF
{
    /// <summary>
    /// The main window's page bar: its DataContext is the current HorizontalNavigationViewModel.
    /// </summary>
    public partial class HorizontalNavigation : UserControl
    {
        public HorizontalNavigation()
        {
            InitializeComponent();
        }
    }
}

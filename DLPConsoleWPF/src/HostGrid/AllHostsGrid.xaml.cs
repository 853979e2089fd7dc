using System.Windows.Controls;

namespace DLPConsoleWPF.HostGrid
{
    /// <summary>
    /// The shares of the group selected in the hosts tree, one row each (a host without shares gets
    /// one row); MasterPage sets ViewModel.CurrentGroup.
    /// </summary>
    public partial class AllHostsGrid : UserControl
    {
        public AllHostsGrid()
        {
            InitializeComponent();
            ViewModel = new HostGroupViewModel();
            DataContext = ViewModel;
        }

        public HostGroupViewModel ViewModel { get; private set; }
    }
}

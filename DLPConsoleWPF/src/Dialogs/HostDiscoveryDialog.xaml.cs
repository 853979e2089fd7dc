using DLPConsoleWPF.Core.Network;

namespace DLPConsoleWPF.Dialogs
{
    /// <summary>
    /// Walks the Microsoft Windows Network through NetworkScanner.Investigate: every server of
    /// every domain it finds, with its shares.
    /// </summary>
    public class HostDiscoveryDialogViewModel : ImportHostsViewModel
    {
        protected override void Import(NetworkScanner networkScanner)
        {
            SetProgressTextSafe("Looking for hosts");
            networkScanner.Investigate(Login, Password);
        }
    }

    public partial class HostDiscoveryDialog
    {
        public HostDiscoveryDialog()
        {
            InitializeComponent();
            DataContext = ViewModel = new HostDiscoveryDialogViewModel();
        }

        public HostDiscoveryDialogViewModel ViewModel { get; private set; }
    }
}

/*
 * Wraps the trimmed HostName in a one-item list for InvestigateHosts, so progress counts one step
 * when that host finishes. Next stays off while HostName is null or whitespace, so Trim never
 * meets null.
 */
using System.Collections.Generic;
using DLPConsoleWPF.Core.Network;

namespace DLPConsoleWPF.Dialogs
{
    /// <summary>
    /// Looks into one host, named or by IP address, for its shares.
    /// </summary>
    public class SingleHostDialogViewModel : ImportHostsViewModel
    {
        public string HostName { get; set; }

        protected override bool CanNext()
        {
            return base.CanNext() && !string.IsNullOrWhiteSpace(HostName);
        }

        protected override void Import(NetworkScanner networkScanner)
        {
            InvestigateHosts(networkScanner, new List<string> { HostName.Trim() });
        }
    }

    public partial class SingleHostDialog
    {
        public SingleHostDialog()
        {
            InitializeComponent();
            // The same object is the DataContext, so the wizard's bindings reach HostName.
            DataContext = ViewModel = new SingleHostDialogViewModel();
        }

        public SingleHostDialogViewModel ViewModel { get; private set; }
    }
}

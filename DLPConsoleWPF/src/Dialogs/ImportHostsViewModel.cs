using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Core.Network;

namespace DLPConsoleWPF.Dialogs
{
    /// <summary>
    /// What the add-hosts dialogs but the IP-range one share: entering the second page builds the
    /// network scanner on the UI thread and runs Import on a background task. Hosts given by name
    /// (InvestigateHosts) count one step each as they finish.
    /// </summary>
    public abstract class ImportHostsViewModel : ImportHostBaseViewModel
    {
        private int _hostCount;

        protected ImportHostsViewModel()
        {
            Total = 100;
            Progress = 0;
        }

        /// <summary>
        /// Starts the search; runs on a background task, the scanner reports through its callbacks.
        /// </summary>
        protected abstract void Import(NetworkScanner networkScanner);

        protected override void OnCurrentPageChanged(int index)
        {
            if (_uISyncContext == null)
            {
                _uISyncContext = TaskScheduler.FromCurrentSynchronizationContext();
                _uiThread = Thread.CurrentThread;
            }

            if (index == 1)
            {
                _hostCount = 0;
                SetNetworkTotalSafe(1);
                SetNetworkProgressSafe(0);
                InitNetworkScanner();
                Cancellation = new CancellationTokenSource();
                MainTask = Task.Factory.StartNew(o => Import(o as NetworkScanner), NetworkScanner);
            }

            base.OnCurrentPageChanged(index);
        }

        /// <summary>
        /// Looks for the shares of each named host (a name or an IP address).
        /// </summary>
        protected void InvestigateHosts(NetworkScanner networkScanner, IList<string> hosts)
        {
            _hostCount = hosts.Count;
            SetNetworkTotalSafe(hosts.Count > 0 ? hosts.Count : 1);
            if (hosts.Count == 0)
            {
                SetNetworkProgressSafe(1);
                return;
            }
            SetProgressTextSafe(string.Format("Detecting shares of {0} host(s)", hosts.Count));
            foreach (var host in hosts)
            {
                if (Cancellation.Token.IsCancellationRequested)
                    break;
                networkScanner.InvestigateSingleServer(Login, Password, host);
            }
        }

        protected override void ServerFinished(string serverName, HostStates hostState, string error)
        {
            base.ServerFinished(serverName, hostState, error);
            if (_hostCount > 0)
                NetworkProgress++;
        }

        protected override void NetworkInvestigated()
        {
            // With named hosts the finished hosts make the progress.
            if (_hostCount == 0)
                base.NetworkInvestigated();
        }
    }
}

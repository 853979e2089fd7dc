/*
 * Drives a dialog that imports hosts by scanning a range of IP addresses and shows weighted
 * progress while it runs. Setting StartIP and EndIP recounts IPsToBeScanned, which gates CanNext.
 * Entering page 1 initializes the network scanner on the UI thread and starts DoImportFromIPRange
 * on a background task. That loop hands each address to a pool that caps how many IpScanner
 * instances run at once. Each scanner's result flows back through the pool to OnIpScannerFinished,
 * which asks the NetworkScanner to investigate hosts that connected, and ServerFinished counts
 * each investigated host toward progress.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Core.Network;
using DLPCommon;
using NLog;
using Action = System.Action;

#endregion

namespace DLPConsoleWPF.Dialogs
{
    public class ImportHostsFromIPRangeDialogViewModel : ImportHostBaseViewModel
    {
        /// <summary>
        /// Each scanned address counts 1 toward progress and each investigated host counts 10, so
        /// host investigation outweighs address scanning once hosts are found.
        /// </summary>
        public const int IpAddressWeight = 1;
        public const int HostWeight = 10;


        private int _totalIpAddresses = 0;

        public int TotalIpAddresses
        {
            get { return _totalIpAddresses; }
            set { _totalIpAddresses = value; }
        }

        private int _ipAddressesScanned = 0;

        public int IpAddressesScanned
        {
            get { return _ipAddressesScanned; }
            set { _ipAddressesScanned = value; }
        }

        private int _totalHostsFound = 0;

        public int TotalHostsFound
        {
            get { return _totalHostsFound; }
            set { _totalHostsFound = value; }
        }

        private int _hostsScanned = 0;

        public int HostsScanned
        {
            get { return _hostsScanned; }
            set { _hostsScanned = value; }
        }

        /// <summary>
        /// Clears the counters and RealProgress, but Progress itself is not lowered here because
        /// the RealProgress setter only ever raises it.
        /// </summary>
        public void ResetProgressCounters()
        {
            TotalIpAddresses = 0;
            IpAddressesScanned = 0;

            TotalHostsFound = 0;
            HostsScanned = 0;

            RealProgress = 0;
        }

        /// <summary>
        /// Called on the dispatcher once per address; an address that answered also adds a host to
        /// the expected work, which enlarges the denominator in UpdateProgress.
        /// </summary>
        public void OnIpAdressScanned(bool answered)
        {
            logger.Debug("OnIpAdressScanned()=> ");
            if (answered)
                TotalHostsFound++;

            IpAddressesScanned++;

            UpdateProgress();
        }

        public void OnHostScanned()
        {
            logger.Debug("OnHostScanned()=> ");
            HostsScanned++;

            UpdateProgress();
        }


        public void UpdateProgress()
        {
            logger.Info("UpdateProgress()=> TotalIP = {0}, ScannedIP = {1}, TotalHost = {2}, ScannedHost = {3}", TotalIpAddresses, IpAddressesScanned, TotalHostsFound, HostsScanned);
            int progress = IpAddressesScanned*IpAddressWeight + HostsScanned*HostWeight;
            int total = TotalIpAddresses*IpAddressWeight + TotalHostsFound*HostWeight;
            logger.Info("UpdateProgress()=> progress = {0}, total = {1}", progress, total);

            logger.Info("UpdateProgress()=> old RealProgress = {0}, DispProgress = {1}", RealProgress, Progress);
            // Scales weighted work to the bar range. For example, with Total 1000, 100 addresses
            // and 2 hosts found, after 50 addresses and 1 host: progress = 50 + 10 = 60, total =
            // 100 + 20 = 120, so RealProgress = 60 * 1000 / 120 = 500.
            RealProgress = progress * Total / total;
            logger.Info("UpdateProgress()=> new RealProgress = {0}, DispProgress = {1}", RealProgress, Progress);
        }


        private int _realProgress = 0;

        public int RealProgress
        {
            get { return _realProgress; }
            set
            {
                _realProgress = value;
                // Progress only moves forward, because finding a host raises the denominator and
                // the ratio can fall. For example, with Total 1000 and 100 addresses, 20 scanned
                // gives 200, and a 21st that answers gives 21 * 1000 / 110 = 190, which is
                // ignored.
                if ( _realProgress > Progress)
                {
                    Progress = _realProgress;
                    if (Progress >= Total)
                    {
                        ProgressText = "Done!";
                    }
                }
            }
        }

        public ImportHostsFromIPRangeDialogViewModel()
            : base()
        {
            // Initialize the beginning values of the Progress bar
            Total = 1;
            Progress = 0;

        }

        /// <summary>
        /// Called for each host the NetworkScanner has investigated; records its state and counts
        /// it toward the host part of progress.
        /// </summary>
        protected override void ServerFinished(string serverName, HostStates hostState, string error)
        {
            UpdateServer(serverName, hostState, error);
            OnHostScanned();
        }


        /// <summary>
        /// Does nothing; progress is driven only by the per-address and per-host counters.
        /// </summary>
        protected override void ServersInvestigated()
        {

        }

        protected override void NetworkInvestigated()
        {

        }

        private string _startIP = null;

        public string StartIP
        {
            get { return _startIP; }
            set
            {
                _startIP = value;

                // A change to either endpoint recounts the range. An unset or unparsable endpoint,
                // or an exception from CountIPRange, leaves the count at 0, which disables Next.
                try {
                    IPAddress ta = null, tb = null;
                    if (_startIP != null && _endIP != null && IPAddress.TryParse(_startIP, out ta) && IPAddress.TryParse(_endIP, out tb))
                    {
                        RangeFinder rangeFinder = new RangeFinder();

                        IPsToBeScanned = rangeFinder.CountIPRange(ta, tb);
                    }
                    else 
                    {
                        IPsToBeScanned = 0;
                    }
                }
                catch (Exception exc) {
                    IPsToBeScanned = 0;
                }
            }
        }

        private string _endIP = null;

        public string EndIP
        {
            get { return _endIP; }
            set
            {
                _endIP = value;
                IPAddress ta = null, tb = null;
                // Same recount as in StartIP, so the count always reflects both current endpoints
                // whichever one was edited last.
                if (_startIP != null && _endIP != null && IPAddress.TryParse(_startIP, out ta) && IPAddress.TryParse(_endIP, out tb))
                {
                    RangeFinder rangeFinder = new RangeFinder();

                    IPsToBeScanned = rangeFinder.CountIPRange(ta, tb);
                }
                else
                {
                    IPsToBeScanned = 0;
                }
            }
        }

        private string _subnetMask = null;

        public string SubnetMask
        {
            get { return _subnetMask; }
            set { _subnetMask = value; }
        }

        uint _iPsToBeScanned = 0;

        public uint IPsToBeScanned
        {
            get { return _iPsToBeScanned; }
            set { 
                _iPsToBeScanned = value;
                // Raises change notification so bindings that depend on the count can refresh.
                NotifyPropertyChanged("IPsToBeScanned");
            }
        }

        protected override bool CanNext()
        {
            // Next is allowed only from the first page and only when the range holds at least one
            // address.
            return (CurrentPage < 1 && IPsToBeScanned != 0);
        }

        protected override void OnCurrentPageChanged(int index)
        {

            // Get the current synchronization context on the UI thread
            if (_uISyncContext == null)
            {
                // Captured on the first page change, which runs on the UI thread, and kept for the
                // rest of the dialog's life.
                _uISyncContext = TaskScheduler.FromCurrentSynchronizationContext();
                _uiThread = Thread.CurrentThread;
            }
            logger.Info("OnCurrentPageChanged()=> index = {0}", index);

            if (index == 1)
            {
                // Resets the display before the background task starts posting its own updates.
                SetNetworkProgressSafe(0);
                SetProgressTextSafe("Calculating IP range");

                //we are entering the progress page

                // Network scanner must be initialized on the main thread for some reason
                // Otherwise it does not fire any event handlers
                // (for example OnScannerFinished() is not called)

                InitNetworkScanner();
                // A fresh token source for each run; both the scan loop and OnIpScannerFinished
                // check it.
                Cancellation = new CancellationTokenSource();
                // The scanner is passed as task state and cast back, so the task uses the instance
                // that was just initialized.
                MainTask = Task.Factory.StartNew(o => DoImportFromIPRange(o as NetworkScanner), NetworkScanner);                
            }

            base.OnCurrentPageChanged(index);
            logger.Info("OnCurrentPageChanged()=> Done. index = {0}", index);
        }
        /// <summary>
        /// Limits how many IpScanner instances run at once. GetScanner blocks the scan loop while
        /// MaxCount scanners are active, and each handled result frees a slot by signalling an
        /// auto-reset event that releases one waiting caller.
        /// </summary>
        private class IpScannerPool
        {
            /// <summary>
            /// Maps each running scanner to the callback that receives its result; the entry is
            /// removed when the result arrives.
            /// </summary>
            private System.Collections.Concurrent.ConcurrentDictionary<IpScanner, IpScanner.OnFinishedHandler> ActiveScanners;
            private System.Collections.Concurrent.ConcurrentDictionary<IpScanner, IpScanner.OnFinishedHandler> PassiveScanners;
            
            private System.Threading.EventWaitHandle Handle;
            private int MaxCount;
            
            private static Logger logger = LogManager.GetCurrentClassLogger();

            public IpScannerPool(int MaxCount)
            {
                this.MaxCount = MaxCount;
                this.ActiveScanners = new System.Collections.Concurrent.ConcurrentDictionary<IpScanner, IpScanner.OnFinishedHandler>();
                this.PassiveScanners = new System.Collections.Concurrent.ConcurrentDictionary<IpScanner, IpScanner.OnFinishedHandler>();
                
                Handle = new EventWaitHandle(false, EventResetMode.AutoReset);
            }
            
            public IpScanner GetScanner(IPAddress ip, IpScanner.OnFinishedHandler cb)
            {
                // Waits once on the event. A Set with no waiter stays signalled, so the next call
                // made while the pool is full passes without blocking.
                if (ActiveScanners.Count >= MaxCount)
                {
                    Handle.WaitOne();
                }
                // The pool's own handler is registered with the scanner, so every result passes
                // through OnIpScannerResult before it reaches cb.
                IpScanner scanner = new IpScanner(ip.ToString(), OnIpScannerResult, null);
                ActiveScanners.TryAdd(scanner, cb);
                return scanner;
            }

            /// <summary>
            /// Runs the caller's callback and stops the scanner before signalling, so a freed slot
            /// is announced only after its result is handled. A scanner no longer in the active map
            /// is ignored.
            /// </summary>
            private void OnIpScannerResult(IpScanner scanner)
            {
                IpScanner.OnFinishedHandler handler = null;
                // Remove the scanner from the active list
                ActiveScanners.TryRemove(scanner, out handler);
                // Call the cb method
                if (handler != null)
                {
                    handler(scanner);
                    scanner.Stop();

                    Handle.Set();
                }
                logger.Debug("OnIpScannerResult()=> active = {0}, passive = {1}", ActiveScanners.Count(), PassiveScanners.Count());
            }
            private void OnIpScannerFinished(IpScanner scanner)
            {
                // Check to see if this scanner is in the PassiveScanners
                // If so, it needs to be removed.
                if (PassiveScanners.ContainsKey(scanner))
                {
                    IpScanner.OnFinishedHandler handler = null;
                    PassiveScanners.TryRemove(scanner, out handler);
                }

                logger.Debug("OnIpScannerFinished()=> active = {0}, passive = {1}", ActiveScanners.Count(), PassiveScanners.Count());
            }

        }
        /// <summary>
        /// Shared across runs of the dialog; at most 50 scanners are active at once.
        /// </summary>
        IpScannerPool _ipScannerPool = new IpScannerPool(50);

        /// <summary>
        /// Result callback for each address, reached through the pool. UI-bound values are posted
        /// through the Dispatcher rather than set directly.
        /// </summary>
        void OnIpScannerFinished(IpScanner scanner)
        {
            logger.Debug("OnIpScannerFinished()=> host = {0}, connected = {1}", scanner.Host, scanner.Connected);
            if (scanner.Connected)
            {
                string host = scanner.Host;
                Dispatcher.BeginInvoke((Action<string>)((string s) => { ProgressText = s; }), string.Format("Detecting shares for {0}", scanner.Host));
                // Hosts that answer after cancellation are still counted but are not investigated.
                if (!Cancellation.Token.IsCancellationRequested)
                {
                    NetworkScanner.InvestigateSingleServer(this.Login, this.Password, host);
                }
            }
            // Counted for every address, connected or not, so IpAddressesScanned reaches
            // TotalIpAddresses once every scanner has reported.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                OnIpAdressScanned(scanner.Connected);
            }));            
            
        }


        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Runs on the background task. An unparsable or empty range finishes at once by posting
        /// Progress = Total = 1 and "Done!". Otherwise it sets a 1000-step bar, counts the
        /// addresses and starts one scanner per address until cancelled.
        /// </summary>
        private void DoImportFromIPRange(NetworkScanner networkScanner)
        {
            IPAddress ipStart, ipEnd;
            if (!IPAddress.TryParse(StartIP, out ipStart) || !IPAddress.TryParse(EndIP, out ipEnd))
            {
                Dispatcher.BeginInvoke((Action<int>)((int s) => { Progress = s; }), 1);
                Dispatcher.BeginInvoke((Action<int>)((int s) => { Total = s; }), 1);
                Dispatcher.BeginInvoke((Action<string>)((string s) => { ProgressText = s; }), "Done!");
                return;
            }

            RangeFinder rangeFinder = new RangeFinder();

            if (rangeFinder.CountIPRange(ipStart, ipEnd) == 0)
            {
                Dispatcher.BeginInvoke((Action<int>)((int s) => { Progress = s; }), 1);
                Dispatcher.BeginInvoke((Action<int>)((int s) => { Total = s; }), 1);
                Dispatcher.BeginInvoke((Action<string>)((string s) => { ProgressText = s; }), "Done!");
                return;
            }
            // Calculating range is a lengthy process
            // Calculate the range on this thread 
            // Update the Progress bar on the UI thread

            Dispatcher.BeginInvoke((Action<string>)((string s) => { ProgressText = s; }), "Calculating Addresses");
            Dispatcher.BeginInvoke((Action<int>)((int s) => { Progress = s; }), System.Windows.Threading.DispatcherPriority.Normal, 0);
            // A Total of 1000 gives UpdateProgress a fine scale; for example, 250 of 1000 means a
            // quarter of the weighted work is done.
            Dispatcher.BeginInvoke((Action<int>)((int s) => { Total = s; }), 1000);

            ResetProgressCounters();

            IEnumerable<IPAddress> ipRange = rangeFinder.GetIPRangeAddr(ipStart, ipEnd);

            // Enumerates the range once to size the denominator, before the loop below enumerates
            // it again.
            TotalIpAddresses = ipRange.Count();

            // Cancellation stops new scanners from starting; scanners already active still deliver
            // their results.
            foreach (IPAddress ip in ipRange)
            {
                if (Cancellation.Token.IsCancellationRequested)
                {
                    logger.Info("DoImportFromIPRange()=> Cancellation detected, exiting main loop");
                    break;
                }
                ProgressText = string.Format("Connecting to {0}", ip.ToString());

                // May block here while the pool is full, which holds the loop to the pace of
                // completed scans.
                IpScanner scanner = _ipScannerPool.GetScanner(ip, OnIpScannerFinished);
                // Starts the scan with 5000 as its argument; the result arrives through the pool
                // callback, not as a return value.
                scanner.Start(5000);            
            }
        }

    }

    public partial class ImportHostsFromIPRangeDialog
    {
        /// <summary>
        /// Creates the view model and uses the same instance as the binding source and the
        /// ViewModel property, so code and XAML share its state.
        /// </summary>
        public ImportHostsFromIPRangeDialog()
        {
            InitializeComponent();
            DataContext = ViewModel = new ImportHostsFromIPRangeDialogViewModel();
        }

        public ImportHostsFromIPRangeDialogViewModel ViewModel { get; private set; }
    }
}

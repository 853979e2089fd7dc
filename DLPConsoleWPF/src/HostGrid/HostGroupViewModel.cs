using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DLPConsoleWPF.Core;


namespace DLPConsoleWPF.HostGrid
{
    /// <summary>
    /// View model for a host group. This includes all shares from all hosts. 
    /// </summary>
    public class HostGroupViewModel : INotifyPropertyChanged
    {

        // The currently selected tree view group. This can be all hosts group in
        // which case the current group will be all hosts group. 
        HostGroup _currentGroup;

        // The one and only collection of shares.
        ObservableCollection<ShareViewModel> _shares = new ObservableCollection<ShareViewModel>();

        /// <summary>
        /// Each instance adds its own handlers to the model singletons, so those model events keep
        /// this view model reachable.
        /// </summary>
        public HostGroupViewModel()
        {
            SubscribeToModelChanges();
        }

        /// <summary>
        /// Polpulates the viewmodel with shares in the group.
        /// </summary>
        /// <param name="group"></param>
        void PopulateGroup(HostGroup group)
        {
            // The collection is cleared and refilled in place rather than replaced, so bindings to
            // Shares stay attached and no "Shares" change is raised.
            _shares.Clear();
            foreach (var host in group.Hosts)
            {
                // If the host has shares, show them. If host doesn't have share memmbers but the group
                // it contains does, then we want to show the host name (if we chose to pick all hosts group)
                //
                if (host.Shares.Count > 0)
                {
                    foreach (var share in host.Shares)
                    {
                        var shareViewModel = new ShareViewModel(share);
                        _shares.Add(shareViewModel);
                    }
                }
                else
                {
                    // A host with no shares still gets one placeholder row so it stays visible in
                    // the grid.
                    var dummyShareViewModel = ShareViewModel.GetDummy(host);
                    _shares.Add(dummyShareViewModel);
                }
            }
        }

        public HostGroup CurrentGroup
        {
            get { return _currentGroup; }

            set
            {
                // A null group falls back to the all-hosts group, so the grid always shows some
                // group after this setter runs.
                _currentGroup = value ?? DLPNetworkModel.Instance.AllHostsGroup;
                PopulateGroup(_currentGroup);
            }
        }

        public void SubscribeToModelChanges()
        {
            // Every handler ignores its argument, so any host, group, scan or profiling change
            // refreshes every row.
            DLPNetworkModel.Instance.OnHostUpdated += (h) => AskToRefreshData();
            DLPNetworkModel.Instance.OnGroupUpdated += (h) => AskToRefreshData();
            DLPNetworkModel.Instance.OnHostChanged += (h) => AskToRefreshData();
            DLPNetworkModel.Instance.OnGroupChanged += (h) => AskToRefreshData();
            DLPScansModel.Instance.OnScanChanged += (h) => AskToRefreshData();
            SharesProfiler.Instance.OnCompleted += (h) => AskToRefreshData();
        }

        void AskToRefreshData()
        {
            // An empty property name tells WPF bindings that every property changed, so each row
            // re-reads risks, profile state and both last-scanned values, including their database
            // queries.
            foreach (var share in Shares)
            {
                // Notify UI for the changes so everything has a chance to update.
                share.NotifyPropertyChanged("");
            }
        }

        /// <summary>
        /// Collection of shares.
        /// </summary>
        public ObservableCollection<ShareViewModel> Shares
        {
            get { return _shares; }

            set
            {
                // Raises "Shares" so bindings pick up the new instance; CurrentGroup later refills
                // whichever collection is current.
                _shares = value;
                NotifyPropertyChanged("Shares"); // notify binding there is a new shares collection.
            }
        }

        /// <summary>
        /// Notify the data bindings for list of shares that the view model has changed. 
        /// </summary>
        /// <param name="info"></param>
        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}

/*
 * Holds one host's shares as grid rows sorted by name. The rows are rebuilt whenever CurrentHost
 * is set or DLPNetworkModel reports that same host updated. A state change of any host triggers a
 * State notice. Refresh ends with a notice for all properties, so bound values such as
 * ProfiledSharesCount are read again.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Screens
{
    /// <summary>
    /// The overview of one host: its state and addresses and a row per share with the share's
    /// risks. A row's details link raises Commands.ShowDetailsFromHostSummary with the row's share.
    /// </summary>
    public class HostSummaryViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Indexed by Share.AccessRisk. AccessRiskText checks the range 0 to 2 first, so any other
        /// value gives an empty text.
        /// </summary>
        private static readonly string[] RiskTexts = { "Low", "Medium", "High" };

        /// <summary>
        /// One share of the host.
        /// </summary>
        public class DataGridPointByShares
        {
            public DataGridPointByShares(Share share)
            {
                Share = share;
            }

            public Share Share { get; private set; }
            public string ShareName { get { return Share.Name; } }
            public string ShareType { get { return Share.IsAdministrative ? "System" : "User"; } }
            public bool IsProfiled { get { return Share.SerializedProfile != null; } }
            /// <summary>The access risk level as a number (0 low, 1 medium, 2 high).</summary>
            public string AccessRisk { get { return Share.AccessRisk.ToString(); } }
            public string AccessRiskText { get { return Share.AccessRisk >= 0 && Share.AccessRisk < 3 ? RiskTexts[Share.AccessRisk] : ""; } }

            public string RiskIcon
            {
                get
                {
                    // Risk 1 and 2 pick the medium and high icons. Any other value, including 0
                    // and negatives, shows the low icon.
                    switch (Share.Risk)
                    {
                        case 1:
                            return "/Resources/RiskMedium.png";
                        case 2:
                            return "/Resources/RiskHigh.png";
                        default:
                            return "/Resources/RiskLow.png";
                    }
                }
            }
        }

        private Host _currentHost;
        private readonly ObservableCollection<DataGridPointByShares> _shares = new ObservableCollection<DataGridPointByShares>();

        public HostSummaryViewModel()
        {
            // Both handlers are attached to the model singleton and are not removed in this class.
            DLPNetworkModel.Instance.OnHostUpdated += h =>
            {
                // This is a reference comparison: only updates to this same Host object refresh
                // the rows.
                if (h == _currentHost)
                    Refresh();
            };
            // Fires for a change to any host, not only the current one. The State getter then
            // rereads the current host.
            DLPNetworkModel.Instance.OnHostStateChanged += (o, n) => NotifyPropertyChanged("State");
        }

        public Host CurrentHost
        {
            get { return _currentHost; }
            set
            {
                _currentHost = value;
                Refresh();
            }
        }

        public ObservableCollection<DataGridPointByShares> Shares
        {
            get { return _shares; }
        }

        public string State
        {
            get { return _currentHost == null ? "" : _currentHost.HostState.ToString(); }
        }

        public int ProfiledSharesCount
        {
            // Counted from the current rows on each read, so it changes only after Refresh.
            get { return _shares.Count(s => s.IsProfiled); }
        }

        public void Refresh()
        {
            // The rows are cleared and rebuilt from scratch. A null host leaves the list empty.
            _shares.Clear();
            if (_currentHost != null)
            {
                foreach (var share in _currentHost.Shares.OrderBy(s => s.Name))
                    _shares.Add(new DataGridPointByShares(share));
            }
            // An empty name notifies all properties at once, which covers State and
            // ProfiledSharesCount.
            NotifyPropertyChanged("");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}

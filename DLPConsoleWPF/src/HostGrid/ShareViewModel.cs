/*
 * Presents one row of the host grid. A row stands either for a real share or, through GetDummy,
 * for a host that has no shares, so that host still gets a row. Every getter branches on _isDummy:
 * dummy rows read host fields from _host and return zero, "0" or empty strings for share data,
 * while real rows reach the host through _share.Host. Risk values pick one of three bitmaps that
 * the static constructor loads once, and the last-scanned texts query DLPDbContext under its
 * DbLock on each read. HostGroupViewModel builds these rows and raises PropertyChanged on them
 * with an empty name, so every getter runs again, including the database queries.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DLPConsoleWPF.Core;


namespace DLPConsoleWPF.HostGrid
{
    /// <summary>
    /// View model for a share. 
    /// </summary>
    public class ShareViewModel : INotifyPropertyChanged
    {
        #region Data

        /// <summary>
        /// Only one of _share and _host is set: the public constructor sets _share and the private
        /// one sets _host for dummy rows. Getters must check _isDummy before touching either.
        /// </summary>
        readonly Share _share;
        readonly Host _host;
        readonly bool _isDummy;

        bool _isUserVisible; // to hide bottom row in the grid

        #endregion

        /// <summary>
        /// Creates a new share view model for the given share.
        /// </summary>
        /// <param name="share"></param>
        public ShareViewModel(Share share)
        {
            _share = share;
        }

        /// <summary>
        /// Creates a new share view model for the given host.
        /// </summary>
        /// <param name="host"></param>
        private ShareViewModel(Host host)
        {
            _host = host;
            _isDummy = true;
        }

        /// <summary>
        /// This is the only way to build a dummy row; the private constructor leaves _share null
        /// and sets _isDummy.
        /// </summary>
        public static ShareViewModel GetDummy(Host host)
        {
            return new ShareViewModel(host);
        }

        public bool IsDummy
        {
            get { return _isDummy; }
        }

        /// <summary>
        /// Determines whether user can see a view model when shares are handled by <see cref="HostGroupViewModel"/>.
        /// </summary>
        public bool IsUserVisible
        {
            get { return _isUserVisible; }
            set
            {
                _isUserVisible = value;
                NotifyPropertyChanged("IsUserVisible");
            }
        }

        public int HostSharesCount
        {
            // A dummy row reports zero shares, matching a host whose Shares list is empty.
            get { return _isDummy ? 0 : _share.Host.Shares.Count; }
        }

        public string HostName
        {
            get { return _isDummy ? _host.Name : _share.Host.Name; }
        }

        public string ShareName
        {
            // Dummy rows show the text "0" in place of a share name.
            get { return _isDummy ? "0" : _share.Name; }
        }

        public string UserName
        {
            get { return _isDummy ? _host.ScanUser : _share.Host.ScanUser; }
        }

        public string ScanMode
        {
            // For both row kinds, any nonzero scan mode from the host is shown as "Applet" and
            // zero as "Network".
            get { return (_isDummy ? _host.GetScanMode() : _share.Host.GetScanMode()) != 0 ? "Applet" : "Network"; }
        }

        public long Risk
        {
            get { return _isDummy ? 0 : _share.Risk; }
        }

        public long AccessRisk
        {
            get { return _isDummy ? 0 : _share.AccessRisk; }
        }
        
        public bool IsProfiled
        {
            // A share counts as profiled once SerializedProfile is non-null; dummy rows never do.
            get { return !_isDummy && _share.SerializedProfile != null; }
        }

        public long HostRisk
        {
            // The host-level value is the highest Risk among all shares of the same host,
            // recomputed from the host's share list on each read. For example, shares with risk 0,
            // 2 and 1 give 2.
            get { return _isDummy ? 0 : _share.Host.Shares.Max(x => x.Risk); }
        }

        public long HostAccessRisk
        {
            get { return _isDummy ? 0 : _share.Host.Shares.Max(x => x.AccessRisk); }
        }

        static readonly ImageSource HighRiskImageSource;
        static readonly ImageSource MediumRiskImageSource;
        static readonly ImageSource LowRiskImageSource;

        /// <summary>
        /// The images load once and are shared by all instances. The pack URIs resolve against the
        /// RaldeNex assembly's Resources folder.
        /// </summary>
        static ShareViewModel()
        {
            // Each BitmapImage must have its UriSource set between BeginInit and EndInit. The
            // finished images are kept in static fields so all rows share them.
            BitmapImage bi3 = new BitmapImage();
            bi3.BeginInit();
            bi3.CacheOption = BitmapCacheOption.Default;
            bi3.UriSource = new Uri(
                "/RaldeNex;component/Resources/RiskHigh.png", UriKind.RelativeOrAbsolute);
            bi3.EndInit();
            HighRiskImageSource = bi3;

            BitmapImage bi4 = new BitmapImage();
            bi4.BeginInit();
            bi3.CacheOption = BitmapCacheOption.Default;
            bi4.UriSource = new Uri(
                "/RaldeNex;component/Resources/RiskMedium.png", UriKind.RelativeOrAbsolute);
            bi4.EndInit();
            MediumRiskImageSource = bi4;

            BitmapImage bi5 = new BitmapImage();
            bi5.BeginInit();
            bi3.CacheOption = BitmapCacheOption.Default;
            bi5.UriSource = new Uri(
                "/RaldeNex;component/Resources/RiskLow.png", UriKind.RelativeOrAbsolute);
            bi5.EndInit();
            LowRiskImageSource = bi5;
        }

        public ImageSource HostRiskImage
        {
            get
            {
                long v = HostRisk;
                // Risk 2 maps to the high image and 1 to the medium one; any other value,
                // including the 0 of dummy rows, falls to the low image.
                switch (v)
                {
                    case 2:
                        return HighRiskImageSource;
                    case 1:
                        return MediumRiskImageSource;
                    default:
                        return LowRiskImageSource;
                }
            }
        }

        public ImageSource RiskImage
        {
            get
            {
                // Uses the same mapping as HostRiskImage, applied to this share's own Risk.
                long v = Risk;
                switch (v)
                {
                    case 2:
                        return HighRiskImageSource;
                    case 1:
                        return MediumRiskImageSource;
                    default:
                        return LowRiskImageSource;
                }
            }
        }

        public String LastScanned
        {
            get
            {
                if (_isDummy)
                {
                    return string.Empty;
                }

                // retrieve most recent scan result.
                lock (DLPDbContext.Instance.DbLock)
                {
                    // Targets are filtered on both ShareId and HostId and copied into a list while
                    // DbLock is held, so the query finishes before the lock is released.
                    var shareScanTargets =
                        DLPDbContext.Instance.ScanTargets.Where(st => st.ShareId == _share.Id && st.HostId == _share.HostId)
                                    .ToList();

                    if (shareScanTargets.Any())
                    {
                        // The newest LastScanDateTime over all matching targets wins.
                        // DateTime.MinValue counts as never scanned and is shown as an empty
                        // string, and the invariant culture keeps the text the same whatever the
                        // user's locale.
                        var lastScanned = shareScanTargets.Max(c => c.Scan.LastScanDateTime);
                        return lastScanned != DateTime.MinValue
                                   ? lastScanned.ToString(CultureInfo.InvariantCulture)
                                   : string.Empty;
                    }

                    return string.Empty;
                }
            }
        }

        public String HostLastScanned
        {
            get
            {
                if (_isDummy)
                {
                    return string.Empty;
                }
                // retrieve most recent scan result.
                lock (DLPDbContext.Instance.DbLock)
                {
                    // Unlike LastScanned, this filters on HostId alone, so it reports the latest
                    // scan of any share on the host.
                    var hostScanTargets =
                        DLPDbContext.Instance.ScanTargets.Where(st => st.HostId == _share.HostId).ToList();

                    if (hostScanTargets.Any())
                    {
                        var lastScanned = hostScanTargets.Max(c => c.Scan.LastScanDateTime);
                        return lastScanned != DateTime.MinValue
                                   ? lastScanned.ToString(CultureInfo.InvariantCulture)
                                   : string.Empty;
                    }
                    return string.Empty;
                }
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Notify the data bindings for list of shares that the view model has changed. 
        /// </summary>
        /// <param name="info"></param>
        public void NotifyPropertyChanged(string info)
        {
            // HostGroupViewModel passes an empty name here, which WPF bindings take to mean that
            // every property has changed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}

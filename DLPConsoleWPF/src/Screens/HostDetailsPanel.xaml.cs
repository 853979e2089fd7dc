/*
 * Lists the stored scan targets of one host, or of one of its shares, with each target's last
 * status and error. Refresh rebuilds the grid each time CurrentHost changes, DetailsToShow is set
 * or the panel becomes visible. It reads the database under DLPDbContext.Instance.DbLock. A share
 * request that belongs to another host is dropped, so the host change wins.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DLPCommon;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Screens
{
    /// <summary>
    /// The scan targets on the current host with the result of their last scan; when the host
    /// summary's details link set DetailsToShow to one of the host's shares, only that share's.
    /// </summary>
    public partial class HostDetailsPanel : UserControl
    {
        /// <summary>One scan target with its stored last status and error.</summary>
        public class TargetRow
        {
            public Scan Scan { get; set; }
            public string UncPath { get; set; }
            public DLPCommon.ScanStatus Status { get; set; }
            public Errors Error { get; set; }
        }

        /// <summary>
        /// The change callback refreshes for every new host, including null, which empties the
        /// grid.
        /// </summary>
        public static readonly DependencyProperty CurrentHostProperty =
            DependencyProperty.Register("CurrentHost", typeof(Host), typeof(HostDetailsPanel),
                new UIPropertyMetadata(null, (d, e) => ((HostDetailsPanel)d).Refresh()));

        private object _detailsToShow;

        public HostDetailsPanel()
        {
            InitializeComponent();
        }

        public Host CurrentHost
        {
            get { return (Host)GetValue(CurrentHostProperty); }
            set { SetValue(CurrentHostProperty, value); }
        }

        public object DetailsToShow
        {
            get { return _detailsToShow; }
            set
            {
                // Any value is accepted. Only a Share narrows the list; anything else shows the
                // whole host.
                _detailsToShow = value;
                Refresh();
            }
        }

        /// <summary>
        /// Refreshing on becoming visible makes the grid match the database at the moment it is
        /// shown.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
                Refresh();
        }

        public void Refresh()
        {
            var host = CurrentHost;
            var share = _detailsToShow as Share;
            // Details asked for a share of another host no longer apply.
            if (share != null && host != null && share.HostId != host.Id && share.Host != host)
            {
                // Clearing the field as well makes later refreshes ignore the stale share, not
                // just this one.
                share = null;
                _detailsToShow = null;
            }
            // With no host set, the share's own host is used, so a share request on its own is
            // enough to fill the panel.
            if (share != null && host == null)
                host = share.Host;

            Caption.Text = host == null ? "" : share == null ? host.Name : share.UncPath;
            var rows = new System.Collections.Generic.List<TargetRow>();
            if (host != null)
            {
                lock (DLPDbContext.Instance.DbLock)
                {
                    // The host filter is applied before ToList ends the query. The share filter,
                    // the casts of the stored LastStatus and LastError codes, and the sort by scan
                    // name run in memory, still inside the lock. Targets with no scan sort first
                    // under the empty name.
                    rows = DLPDbContext.Instance.ScanTargets
                        .Where(t => t.HostId == host.Id)
                        .ToList()
                        .Where(t => share == null || t.ShareId == share.Id)
                        .Select(t => new TargetRow { Scan = t.Scan, UncPath = t.UncPath, Status = (DLPCommon.ScanStatus)t.LastStatus, Error = (Errors)t.LastError })
                        .OrderBy(r => r.Scan != null ? r.Scan.Name : "")
                        .ToList();
                }
            }
            TargetsGrid.ItemsSource = rows;
            // NoData shows whenever there are no rows, which includes the case of no host.
            NoData.Visibility = rows.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}

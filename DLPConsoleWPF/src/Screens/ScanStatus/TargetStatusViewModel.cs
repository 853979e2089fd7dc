/*
 * Wraps one ScanTarget for the scan status grid. Its texts and percentage are worked out from the
 * target's last ScanProgress on every read. Any property change on the target raises a change for
 * all of this row's properties. The shared rows collection links the rows of one host, so
 * expanding or collapsing one row does the same to the others.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using DLPCommon;
using DLPConsoleWPF.Core;
using DLPController.Common.Scanning;

namespace DLPConsoleWPF.Screens.ScanStatus
{
    /// <summary>
    /// One row of the scan status grid: a target with the progress the scanner's watcher last
    /// brought (ScanTarget.UpdateProgress) and its deployment status. The rows of one host expand
    /// together.
    /// </summary>
    public class TargetStatusViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The grid's full row list, owned by the caller. It is used only to find the other rows of
        /// the same host.
        /// </summary>
        private readonly ObservableCollection<TargetStatusViewModel> _rows;
        private bool _isUserVisible;
        private bool _isExpanded;

        public TargetStatusViewModel(ScanTarget target, ObservableCollection<TargetStatusViewModel> rows)
        {
            Target = target;
            _rows = rows;
            // Weak: the grid builds new rows on each change of the scan's targets.
            PropertyChangedEventManager.AddHandler(target, OnTargetChanged, "");
        }

        private void OnTargetChanged(object sender, PropertyChangedEventArgs e)
        {
            // Whatever changed on the target, every property of this row is read again.
            NotifyPropertyChanged("");
        }

        public ScanTarget Target { get; private set; }

        public string Host
        {
            get { return Target.Share != null && Target.Share.Host != null ? Target.Share.Host.Name : ""; }
        }

        public string Share
        {
            get { return Target.UncPath; }
        }

        public string UserName
        {
            get { return Target.Share != null && Target.Share.Host != null ? Target.Share.Host.GetUser() : ""; }
        }

        private ScanProgress Last
        {
            get { return Target.Progress; }
        }

        /// <summary>
        /// Percent of the files counted so far; a completed target is at 100.
        /// </summary>
        public double Progress
        {
            get
            {
                if (Last == null)
                    return 0;
                if (Last.Status == DLPCommon.ScanStatus.Completed)
                    return 100;
                // Example: 30 of 120 files processed gives 25. With no total yet, the value stays
                // at 0. Completed is checked first, so a finished run shows 100 even if the counts
                // fall short.
                return Last.TotalFiles > 0 ? 100.0 * Last.ProcessedObjects / Last.TotalFiles : 0;
            }
        }

        public string ScanStatus
        {
            get
            {
                if (Last == null)
                    return "";
                if (Last.Status == DLPCommon.ScanStatus.Error)
                    return Last.GetStatusString() + ": " + Last.GetErrorString();
                // Error is checked before the queued case. A queued target shows its deployment
                // status when it has one, and "Queued" otherwise.
                if (Last.IsQueued)
                    return Target.DeploymentStatus ?? "Queued";
                return Last.GetStatusString();
            }
        }

        public int HitsCount
        {
            get { return Last != null ? Last.MatchesCount : 0; }
        }

        public string CurrentlyScanning
        {
            // The current object is shown only while the status is Working.
            get { return Last != null && Last.Status == DLPCommon.ScanStatus.Working ? Last.CurrentObject : ""; }
        }

        public string CompletedState
        {
            get
            {
                if (Last == null)
                    return "Not scanned";
                // Whether the run has ended is decided by ScannerWatcher.IsEnded, not by the
                // Status checks above.
                return ScannerWatcher.IsEnded(Last) ? "Finished" : "In progress";
            }
        }

        /// <summary>
        /// Whether the row is on screen; rows off screen hide their progress bar.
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

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                // The equality guard ends the recursion: when another row sets this one back, the
                // value is already equal and nothing more happens.
                if (_isExpanded == value)
                    return;
                _isExpanded = value;
                NotifyPropertyChanged("IsExpanded");
                // Rows are matched by host name text, so all targets without a host share the
                // empty name and expand together.
                foreach (var row in _rows.Where(r => r != this && r.Host == Host))
                    row.IsExpanded = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}

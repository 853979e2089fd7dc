/*
 * Shows the match rows read from the per-target result databases of one scan run. Setting
 * SelectedScan builds a request for that scan's newest history entry. Setting DetailsToShow
 * directly lets a caller narrow the view to one share or to some patterns. Show fills the header
 * and walks the scan's targets, reading each existing database through ScanResults.ReadMatches. It
 * names each match's pattern from ScanSummaryViewModel_2.Patterns().
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Screens
{
    /// <summary>
    /// What the details page shows: the matches of a scan's run, on one share (by its UNC path) or
    /// all, of some patterns or all.
    /// </summary>
    public class ScanDetailsRequest
    {
        public Scan Scan { get; set; }
        public ScanHistory History { get; set; }
        /// <summary>
        /// Compared with each target's Share.UncPath. Null means every share.
        /// </summary>
        public string ShareName { get; set; }
        /// <summary>
        /// Passed unchanged to ScanResults.ReadMatches for each target database.
        /// </summary>
        public List<Guid> PatternIds { get; set; }
    }

    /// <summary>
    /// One match on the details page.
    /// </summary>
    public class ScanDetailsRow
    {
        public string Share { get; set; }
        public string File { get; set; }
        public string Pattern { get; set; }
        public string Prefix { get; set; }
        public string Match { get; set; }
        public string Suffix { get; set; }
    }

    /// <summary>
    /// The matches recorded in a scan run's task databases (ScanResults): those the summary asks
    /// for (DetailsToShow), or all of the selected scan's newest run.
    /// </summary>
    public partial class ScanDetailsPanel : UserControl
    {
        public static readonly DependencyProperty SelectedScanProperty =
            DependencyProperty.Register("SelectedScan", typeof(Scan), typeof(ScanDetailsPanel),
                new UIPropertyMetadata(SelectedScanChanged));

        private object _detailsToShow;

        public ScanDetailsPanel()
        {
            InitializeComponent();
        }

        public Scan SelectedScan
        {
            get { return (Scan)GetValue(SelectedScanProperty); }
            set { SetValue(SelectedScanProperty, value); }
        }

        private static void SelectedScanChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A scan with no history gives a request whose History is null, which Show reports as
            // not run.
            var scan = e.NewValue as Scan;
            ((ScanDetailsPanel)d).DetailsToShow = scan == null ? null : new ScanDetailsRequest
            {
                Scan = scan,
                History = scan.HistoryList.OrderByDescending(h => h.ScanDateTime).FirstOrDefault()
            };
        }

        public object DetailsToShow
        {
            get { return _detailsToShow; }
            set
            {
                // A value that is not a ScanDetailsRequest clears the grid and sets the header to
                // empty.
                _detailsToShow = value;
                Show(value as ScanDetailsRequest);
            }
        }

        private void Show(ScanDetailsRequest request)
        {
            var rows = new List<ScanDetailsRow>();
            // The early exit still sets ItemsSource to an empty list so old rows disappear. The
            // header names the scan only when one is known.
            if (request == null || request.Scan == null || request.History == null)
            {
                header.Text = request != null && request.Scan != null ? request.Scan.Name + " - Scan Has Not Run" : "";
                matchesGrid.ItemsSource = rows;
                return;
            }
            // {1:g} is the current culture's general short date and time. A " - " plus the share
            // path is appended only when the request names a share.
            header.Text = string.Format("{0} - {1:g}{2}", request.Scan.Name, request.History.ScanDateTime,
                request.ShareName != null ? " - " + request.ShareName : "");
            var patterns = ScanSummaryViewModel_2.Patterns();
            try
            {
                // Targets without a share are skipped. The share comparison is exact and
                // case-sensitive.
                foreach (var target in request.Scan.Targets.Where(t => t.Share != null && (request.ShareName == null || t.Share.UncPath == request.ShareName)))
                {
                    string db = ScanResults.TargetDbPath(request.Scan.Id, request.History.ScanDateTime, target);
                    // A target with no database for this run is skipped rather than failing the
                    // whole read.
                    if (!System.IO.File.Exists(db))
                        continue;
                    foreach (var match in ScanResults.ReadMatches(db, request.PatternIds))
                    {
                        PatternDefinition pattern;
                        rows.Add(new ScanDetailsRow
                        {
                            Share = target.Share.UncPath,
                            File = match.Path,
                            Pattern = patterns.TryGetValue(match.PatternId, out pattern) ? pattern.Name : match.PatternId.ToString(),
                            Prefix = match.Prefix,
                            Match = match.Match,
                            Suffix = match.Suffix
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // An error stops the reading, but the rows gathered before it are kept and still
                // shown.
                logger.Error("Scan {0}: matches not read: {1}", request.Scan.Name, ex);
            }
            matchesGrid.ItemsSource = rows;
        }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}

/*
 * Holds the history-combo and tooltip converters and the scan summary view model that fills the
 * panel's share grid, pattern legend, pie chart and history line chart. Setting Scan clears the
 * hidden sets, republishes the run list and picks the newest run; setting ScanHistory reruns
 * Refresh, which reads each target's result database through ReadShares, then RefreshHitCounts and
 * RefreshCriteria rebuild the counts, legend and pie. RefreshLineChart reads every run again to
 * draw one line per listed pattern. The panel must assign LineChartSeriesProp, DataGrid, mcChart
 * and GUI first, since the refresh methods skip or fall back on whichever is still null. The
 * _bucket threshold, the _hidden pattern ids and the _hiddenLines names shape every count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Markup;
using Microsoft.Win32;
using System.Windows.Input;
using System.Windows.Controls.DataVisualization.Charting;
using DLPConsoleWPF.Common;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Dialogs;
using DLPConsoleWPF.Controls;
using System.Reflection.Emit;
using System.Management;


namespace DLPConsoleWPF.Screens
{
    /// <summary>
    /// Turns a ScanHistory into its run time in the culture's general short date and time pattern,
    /// for the history combo. Any other value, including null, gives an empty string.
    /// </summary>
    public class HostDetailsScanHistoryNameConverter : MarkupExtension, IValueConverter
    {

        public HostDetailsScanHistoryNameConverter()
        {

        }

        /// <summary>
        /// Returning itself lets XAML use the converter inline as a markup extension, with no
        /// resource entry.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        #region IValueConverter Members

        /// <summary>
        /// string.Format with no provider formats with the current thread's culture, not with the
        /// culture argument, so "g" gives the short date and short time of that culture.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ScanHistory)
            {
                ScanHistory sh= (value as ScanHistory);
                {
                    return string.Format("{0:g}", sh.ScanDateTime);
                }
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Bindings that use this converter are one-way only.
            throw new NotImplementedException();
        }

        #endregion
    }

    /// <summary>
    /// Shows a Scan's name; any other value gives an empty string.
    /// </summary>
    public class HostDetailsScanNameConverter : MarkupExtension, IValueConverter
    {

        public HostDetailsScanNameConverter()
        {

        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        #region IValueConverter Members

        /// <summary>
        /// A Scan whose Name is null still gives an empty string, because string.Format writes a
        /// null argument as nothing.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Scan)
            {
                Scan s = (value as Scan);
                return string.Format("{0}", s.Name);
                
            }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Bindings that use this converter are one-way only.
            throw new NotImplementedException();
        }

        #endregion
    }




    /// <summary>
    /// One converter for pie and line chart tooltips, picked by the parameter string. An unknown
    /// parameter, or a value of the wrong type, is passed through unchanged.
    /// </summary>
    internal class PieTooltipConverter : MarkupExtension, IValueConverter
    {
        public PieTooltipConverter() { }

        #region IValueConverter Members

        /// <summary>
        /// Each branch checks both the parameter and the value's type, so a tooltip bound with the
        /// wrong parameter shows the raw value instead of failing.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // "content" reads the second child of a Panel as a ContentControl and wraps its
                // content in brackets with a leading space, so a panel with fewer than two
                // children throws here.
                if ("content".Equals(parameter) && value is System.Windows.Controls.Panel)
                {
                    return string.Format(" ({0})", (((value as System.Windows.Controls.Panel).Children[1]) as ContentControl).Content);
                }
                else if ("1".Equals(parameter) && value is KeyValuePair<string, int>)
                {
                    // For pie data, "1" gives the hit count and "2" gives the pattern name of the
                    // pair.
                    KeyValuePair<string, int> data = (KeyValuePair<string, int>)value;
                    return data.Value;
                }
                else if ("2".Equals(parameter) && value is KeyValuePair<string, int>)
                {
                    return ((KeyValuePair<string, int>)value).Key;
                }
                else if ("linePattern".Equals(parameter) && value is LineChartPoint)
                {
                    // For line chart points, "linePattern", "lineDate" and "lineHits" give the
                    // pattern name, the run time and the hits of that run.
                    return (value as LineChartPoint).Pattern;
                }
                else if ("lineDate".Equals(parameter) && value is LineChartPoint)
                {
                    return (value as LineChartPoint).Key;
                }
                else if ("lineHits".Equals(parameter) && value is LineChartPoint)
                {
                    return (value as LineChartPoint).Value;
                }
            }
            return value;
        }

        /// <summary>
        /// Passes the value straight back, so a two-way binding writes the target value to the
        /// source as is.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        #endregion

        /// <summary>
        /// Returning itself lets XAML use the converter inline as a markup extension.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    /// <summary>
    /// The scan summary: for the run picked in the history selector, the hits of the scan's
    /// patterns read from the run's task databases (ScanResults) at the hit filter's threshold,
    /// per share (grid), per pattern (legend grid and pie chart, for the selected share or all),
    /// and per run (history chart). Details open the matches on the details page.
    /// </summary>
    public class ScanSummaryViewModel_2 : INotifyPropertyChanged
    {
        /// <summary>
        /// One row of the pattern legend: Data holds the pattern name and its hits. The separator
        /// row has an empty key, -1 hits and the default Guid.Empty id, which is how the selection
        /// and hide code skip it.
        /// </summary>
        public class CriteriaGridDataPoint : INotifyPropertyChanged
        {
            private bool _isSelected;
            private bool _isHidden;

            public KeyValuePair<string, int> Data { get; set; }
            public Guid PatternId { get; set; }

            /// <summary>
            /// Raises PropertyChanged so the row's selection and hidden bindings update when code
            /// flips these flags.
            /// </summary>
            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }

            public bool IsHidden
            {
                get { return _isHidden; }
                set
                {
                    _isHidden = value;
                    NotifyPropertyChanged("IsHidden");
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private void NotifyPropertyChanged(string info)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Wraps one run as a history combo item; the panel's delete button reads it back from its
        /// DataContext.
        /// </summary>
        public class HistorySelectorModel
        {
            public ScanHistory History { get; set; }
        }

        private Scan _scan;
        private ScanHistory _scanHistory;
        /// <summary>
        /// The hit threshold from the panel's slider; it starts at 1 to match the slider's first
        /// value.
        /// </summary>
        private int _bucket = 1;
        private DataGrid _dataGrid;
        private ScanSummaryPanel_2 _gui;
        /// <summary>
        /// Ids of patterns unchecked in the legend; they are left out of share hit counts, the pie
        /// and the details request.
        /// </summary>
        private readonly HashSet<Guid> _hidden = new HashSet<Guid>();
        /// <summary>
        /// History chart lines hidden through the legend, kept by pattern name, so two patterns
        /// with the same name hide together.
        /// </summary>
        private readonly HashSet<string> _hiddenLines = new HashSet<string>();
        private readonly ObservableCollection<DataGridPointByShares> _dataGridDataByShares = new ObservableCollection<DataGridPointByShares>();
        private readonly ObservableCollection<CriteriaGridDataPoint> _criteriaGridData = new ObservableCollection<CriteriaGridDataPoint>();

        public Scan Scan
        {
            get { return _scan; }
            set
            {
                // Unhooks the previous scan first, so results from a scan no longer shown do not
                // refresh this one.
                if (_scan != null)
                    _scan.OnTargetDone -= Scan_OnTargetDone;
                _scan = value;
                if (_scan != null)
                    _scan.OnTargetDone += Scan_OnTargetDone;
                // Hidden patterns and lines are per scan, so they are cleared before the new
                // scan's data is read.
                _hidden.Clear();
                _hiddenLines.Clear();
                NotifyPropertyChanged("HistoryItems");
                // Assigning ScanHistory runs Refresh, so the grid and legend are rebuilt before
                // the line chart.
                ScanHistory = LatestHistory();
                RefreshLineChart();
            }
        }

        public ScanHistory ScanHistory
        {
            get { return _scanHistory; }
            set
            {
                _scanHistory = value;
                NotifyPropertyChanged("ScanHistory");
                Refresh();
            }
        }

        public ObservableCollection<HistorySelectorModel> HistoryItems
        {
            get
            {
                // Builds a new collection on each read, newest run first, so raising HistoryItems
                // makes the combo fetch a fresh list and index 0 is always the latest run.
                var items = new ObservableCollection<HistorySelectorModel>();
                if (_scan != null)
                {
                    foreach (var history in _scan.HistoryList.OrderByDescending(h => h.ScanDateTime))
                        items.Add(new HistorySelectorModel { History = history });
                }
                return items;
            }
        }

        public ObservableCollection<DataGridPointByShares> DataGridDataByShares
        {
            get { return _dataGridDataByShares; }
        }

        public ObservableCollection<CriteriaGridDataPoint> CriteriaGridData
        {
            get { return _criteriaGridData; }
        }

        public DataGridPointByShares TargetGridSelectedItem
        {
            // Null until the panel hands over its grid, and whenever no row is selected; callers
            // then treat it as all shares.
            get { return _dataGrid != null ? _dataGrid.SelectedItem as DataGridPointByShares : null; }
        }

        public string CurrentTargetString
        {
            get { return TargetGridSelectedItem != null ? TargetGridSelectedItem.ShareName : "All shares"; }
        }

        public ObservableCollection<ISeries> LineChartSeriesProp { get; set; }

        public DLPPieChart mcChart { get; set; }

        /// <summary>
        /// The shares grid: the legend and pie follow its selected share.
        /// </summary>
        public DataGrid DataGrid
        {
            get { return _dataGrid; }
            set
            {
                _dataGrid = value;
                // Every selection change in the grid reruns RefreshCriteria, so the legend and pie
                // follow the chosen share or, with no selection, all shares.
                _dataGrid.SelectionChanged += (s, e) => RefreshCriteria();
            }
        }

        /// <summary>
        /// The panel: its hit filter sets the threshold, its history legend hides chart lines.
        /// </summary>
        public ScanSummaryPanel_2 GUI
        {
            get { return _gui; }
            set
            {
                _gui = value;
                _gui.hitsSlider.OnHitFilterSliderValueChanged = v =>
                {
                    // The threshold is stored before Refresh and RefreshLineChart run, because
                    // ReadShares reads it for every database.
                    _bucket = v;
                    Refresh();
                    RefreshLineChart();
                };
                // The legend reports a line by its pattern name; the name is added or removed and
                // the chart is redrawn without or with it.
                _gui.historyLegend.ItemHide += (s, name) => { _hiddenLines.Add(name); RefreshLineChart(); };
                _gui.historyLegend.ItemShow += (s, name) => { _hiddenLines.Remove(name); RefreshLineChart(); };
            }
        }

        private ScanHistory LatestHistory()
        {
            // Null when the scan is null or has no runs, which leaves the grid and legend empty.
            return _scan == null ? null : _scan.HistoryList.OrderByDescending(h => h.ScanDateTime).FirstOrDefault();
        }

        /// <summary>
        /// A target's results came in (on the scanner's thread): the newest run is shown again.
        /// </summary>
        private void Scan_OnTargetDone(ScanTarget target, string dbPath)
        {
            if (_gui == null)
                return;
            // OnTargetDone is raised off the UI thread, so the update is queued on the panel's
            // dispatcher, where the bound collections may be changed.
            _gui.Dispatcher.BeginInvoke(new Action(() =>
            {
                NotifyPropertyChanged("HistoryItems");
                ScanHistory = LatestHistory();
                RefreshLineChart();
            }));
        }

        /// <summary>
        /// Every pattern of the model by its id, exceptions included.
        /// </summary>
        internal static Dictionary<Guid, PatternDefinition> Patterns()
        {
            var model = DLPPatternsModel.Instance;
            // Grouping by Id before ToDictionary keeps only the first pattern of each id, in
            // custom, system, exception order, so a duplicate id does not make ToDictionary throw.
            return model.CustomPatterns.Concat(model.SystemPatterns).Concat(model.ExceptionPatterns)
                        .GroupBy(p => p.Id).ToDictionary(g => g.Key, g => g.First());
        }

        private List<Guid> ListedPatterns()
        {
            // Distinct keeps a pattern listed twice in the scan from being counted twice.
            return _scan == null ? new List<Guid>() : _scan.Patterns.Select(p => p.PatternId).Distinct().ToList();
        }

        /// <summary>
        /// Each pattern's hits in the run's database of each target, per share.
        /// </summary>
        private List<DataGridPointByShares> ReadShares(ScanHistory history)
        {
            var points = new List<DataGridPointByShares>();
            // Targets with no share are skipped; targets on the same share, compared with ==, are
            // merged into one grid row.
            foreach (var target in _scan.Targets.Where(t => t.Share != null))
            {
                string db = ScanResults.TargetDbPath(_scan.Id, history.ScanDateTime, target);
                // A target with no database for this run adds nothing, so a share gets a row only
                // if at least one of its targets has a database for the run.
                if (!File.Exists(db))
                    continue;
                var point = points.FirstOrDefault(p => p.Share == target.Share);
                if (point == null)
                    points.Add(point = new DataGridPointByShares(target.Share));
                // TryGetValue leaves sum at 0 for a new pattern. Two targets on one share with 3
                // and 4 hits of a pattern give that share 7.
                foreach (var hits in ScanResults.ReadHits(db, _bucket))
                {
                    long sum;
                    point.Hits.TryGetValue(hits.Key, out sum);
                    point.Hits[hits.Key] = sum + hits.Value;
                }
            }
            return points;
        }

        /// <summary>
        /// Sums one pattern's hits over the given shares; a share without that pattern adds 0.
        /// </summary>
        private long Hits(IEnumerable<DataGridPointByShares> points, Guid patternId)
        {
            long sum = 0;
            foreach (var point in points)
            {
                long hits;
                if (point.Hits.TryGetValue(patternId, out hits))
                    sum += hits;
            }
            return sum;
        }

        /// <summary>
        /// Reads the picked run again.
        /// </summary>
        public void Refresh()
        {
            // ReadShares builds the whole list before anything is added, so a read failure is
            // logged and leaves the grid empty rather than half filled.
            _dataGridDataByShares.Clear();
            if (_scan != null && _scanHistory != null)
            {
                try
                {
                    ReadShares(_scanHistory).ForEach(_dataGridDataByShares.Add);
                }
                catch (Exception ex)
                {
                    logger.Error("Scan {0}: results of {1} not read: {2}", _scan.Name, _scanHistory.ScanDateTime, ex);
                }
            }
            // Runs even when there is no scan or run, so the legend and pie are emptied along with
            // the grid.
            RefreshHitCounts();
        }

        private void RefreshHitCounts()
        {
            // HitCount counts only listed, not hidden patterns, and no exception patterns. With A
            // at 3 hits and B at 5 hidden, the share shows 3; the panel selects a lone share only
            // when this is above 0.
            var shown = ListedPatterns().Where(id => !_hidden.Contains(id)).ToList();
            foreach (var point in _dataGridDataByShares)
            {
                point.HitCount = shown.Sum(id => Hits(new[] { point }, id));
                point.NotifyPropertyChanged("HitCount");
            }
            RefreshCriteria();
        }

        /// <summary>
        /// The listed patterns' hits over the selected share (or all), then, past a separator,
        /// the exception patterns that have hits; the pie shows the listed ones not hidden.
        /// </summary>
        private void RefreshCriteria()
        {
            var selected = TargetGridSelectedItem;
            // A selected share narrows the legend and pie to that share; with none, all shares in
            // the grid are summed.
            var points = selected != null ? new List<DataGridPointByShares> { selected } : _dataGridDataByShares.ToList();
            var patterns = Patterns();
            _criteriaGridData.Clear();
            var pie = new List<KeyValuePair<string, int>>();
            foreach (var id in ListedPatterns())
            {
                PatternDefinition pattern;
                if (!patterns.TryGetValue(id, out pattern))
                    continue;
                var data = new KeyValuePair<string, int>(pattern.Name, (int)Hits(points, id));
                // IsHidden is restored from _hidden, so a pattern unchecked earlier stays
                // unchecked after each rebuild.
                _criteriaGridData.Add(new CriteriaGridDataPoint { Data = data, PatternId = id, IsHidden = _hidden.Contains(id) });
                if (!_hidden.Contains(id))
                    pie.Add(data);
            }
            // Exception patterns are listed only when they have hits in the chosen shares, and
            // they never go into the pie.
            var exceptions = DLPPatternsModel.Instance.ExceptionPatterns.Where(p => Hits(points, p.Id) > 0).ToList();
            if (exceptions.Count > 0)
            {
                // The separator is the row the panel draws as a grey line; it is added only when
                // at least one exception follows.
                _criteriaGridData.Add(new CriteriaGridDataPoint { Data = new KeyValuePair<string, int>("", -1) });
                foreach (var exception in exceptions)
                    _criteriaGridData.Add(new CriteriaGridDataPoint { Data = new KeyValuePair<string, int>(exception.Name, (int)Hits(points, exception.Id)), PatternId = exception.Id });
            }
            if (mcChart != null)
                mcChart.SetData(pie);
            // Raised here because the selected share, and so the header text, may have changed
            // with the grid selection.
            NotifyPropertyChanged("CurrentTargetString");
        }

        /// <summary>
        /// One line per listed pattern over the scan's runs, as the history legend shows them.
        /// </summary>
        private void RefreshLineChart()
        {
            // Returns until the panel has handed over the chart's series collection.
            if (LineChartSeriesProp == null)
                return;
            // Clearing the series raises the panel's palette rebuild before the new lines are
            // added.
            LineChartSeriesProp.Clear();
            if (_gui != null)
                _gui.historyLegend.Model.Items.Clear();
            if (_scan == null)
                return;
            var patterns = Patterns();
            var runs = new List<KeyValuePair<DateTime, List<DataGridPointByShares>>>();
            try
            {
                // Runs are read oldest first so the lines run left to right in time; a run that
                // fails to read ends the loop, and only the runs read before it are drawn.
                foreach (var history in _scan.HistoryList.OrderBy(h => h.ScanDateTime))
                    runs.Add(new KeyValuePair<DateTime, List<DataGridPointByShares>>(history.ScanDateTime, ReadShares(history)));
            }
            catch (Exception ex)
            {
                logger.Error("Scan {0}: history not read: {1}", _scan.Name, ex);
            }
            foreach (var id in ListedPatterns())
            {
                PatternDefinition pattern;
                if (!patterns.TryGetValue(id, out pattern))
                    continue;
                // One point per run; its value is the pattern's hits summed over every share of
                // that run.
                var points = runs.Select(r => new LineChartPoint { Pattern = pattern.Name, Key = r.Key, Value = Hits(r.Value, id) }).ToList();
                bool visible = !_hiddenLines.Contains(pattern.Name);
                // Hidden lines stay in the legend, with their total over all runs, so they can be
                // shown again.
                if (_gui != null)
                    _gui.historyLegend.Model.Items.Add(new DLPLegendItem { Name = pattern.Name, Value = (int)points.Sum(p => p.Value), IsVisible = visible });
                if (visible)
                    LineChartSeriesProp.Add(new LineSeries { Title = pattern.Name, ItemsSource = points, IndependentValuePath = "Key", DependentValuePath = "Value" });
            }
        }

        /// <summary>
        /// A null share gives a null ShareName, which asks for the matches on all shares.
        /// </summary>
        private ScanDetailsRequest DetailsRequest(DataGridPointByShares share, IEnumerable<Guid> patternIds)
        {
            return new ScanDetailsRequest
            {
                Scan = _scan,
                History = _scanHistory,
                ShareName = share != null ? share.ShareName : null,
                PatternIds = patternIds.ToList()
            };
        }

        /// <summary>
        /// Opens the details page (Commands.ShowDetailsFromScanSummary, handled by the main window)
        /// on the share's matches of the shown patterns.
        /// </summary>
        public void DoShowDetails(DataGridPointByShares point)
        {
            if (_scan == null || _scanHistory == null)
                return;
            // Hidden patterns are left out, so the details show the same patterns the share's hit
            // count adds up.
            Commands.ShowDetailsFromScanSummary.Execute(DetailsRequest(point, ListedPatterns().Where(id => !_hidden.Contains(id))), _gui);
        }

        public void DoShowDetailsFromTargetGrid()
        {
            DoShowDetails(TargetGridSelectedItem);
        }

        /// <summary>
        /// The selected patterns' matches, on the selected share or all.
        /// </summary>
        public void DoShowDetailsFromCriteriaGrid()
        {
            if (_scan == null || _scanHistory == null)
                return;
            // The Guid.Empty check drops the separator row; selected exception rows carry their
            // ids and are included.
            var patterns = _criteriaGridData.Where(c => c.IsSelected && c.PatternId != Guid.Empty).Select(c => c.PatternId);
            Commands.ShowDetailsFromScanSummary.Execute(DetailsRequest(TargetGridSelectedItem, patterns), _gui);
        }

        public void DoRefreshShowHideCriteria()
        {
            // Copies each row's hidden flag into _hidden, skipping the separator, then recounts
            // the grid, legend and pie.
            foreach (var point in _criteriaGridData.Where(c => c.PatternId != Guid.Empty))
            {
                if (point.IsHidden)
                    _hidden.Add(point.PatternId);
                else
                    _hidden.Remove(point.PatternId);
            }
            RefreshHitCounts();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}

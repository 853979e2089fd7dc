/*
 * Code-behind for a scan summary panel that hands its chart, grid and other controls to a view
 * model held in its resources, then relays user actions and property changes to that view model.
 * The SelectedScan and SelectedScanHistory dependency properties push new values into the view
 * model, and a scan swap moves the scan-state subscription to the new scan. Grid selection sets
 * SelectedShare, which is restored when the panel becomes visible again. The panel also keeps the
 * line-chart palette one entry longer than its series, colours the criteria legend rows, and
 * deletes scan history entries from the shared database context.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using DLPConsoleWPF.Controls;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Dialogs;
using DLPConsoleWPF.Properties;

namespace DLPConsoleWPF.Screens
{
    public partial class ScanSummaryPanel_2 : UserControl
    {
        /// <summary>
        /// Setting this runs SelectedScanChanged, which swaps the view model's scan and moves the
        /// state-change subscription to it.
        /// </summary>
        public static readonly DependencyProperty SelectedScanProperty =
            DependencyProperty.Register("SelectedScan", typeof(Scan), typeof(ScanSummaryPanel_2),
                new UIPropertyMetadata(new PropertyChangedCallback(SelectedScanChanged)));

        /// <summary>
        /// Setting this runs SelectedScanHistoryChanged, which only copies the new history into the
        /// view model.
        /// </summary>
        public static readonly DependencyProperty SelectedScanHistoryProperty =
            DependencyProperty.Register("SelectedScanHistory", typeof(ScanHistory), typeof(ScanSummaryPanel_2),
                new UIPropertyMetadata(new PropertyChangedCallback(SelectedScanHistoryChanged)));

        /// <summary>
        /// Copy of the chart's first palette entry, taken once before the palette is first cleared,
        /// so every rebuilt entry can start from its keys.
        /// </summary>
        private ResourceDictionary paletteElementBackup;
        /// <summary>
        /// Set once the arrow-key handler is attached to the master page, so later selections do
        /// not attach it again.
        /// </summary>
        private bool keyHandler;

        public ScanSummaryPanel_2()
        {
            InitializeComponent();

            // The view model gets the chart's series collection, grid and chart here, so they must
            // exist, which InitializeComponent ensures.
            ViewModel.LineChartSeriesProp = LineChartControl.Series as ObservableCollection<ISeries>;
            // Subscribing before any series is added means the first series added already triggers
            // a palette rebuild.
            ViewModel.LineChartSeriesProp.CollectionChanged += LineChartSeriesProp_CollectionChanged;
            ViewModel.DataGrid = StatsGrid;
            ViewModel.mcChart = mcChart;
            ViewModel.GUI = this;

            HistorySelectorCombo.Items.CurrentChanged += Items_CurrentChanged;
            HistorySelectorCombo.SelectionChanged += HistorySelectorCombo_SelectionChanged;

            // The slider steps through these fixed values; index 0 matches the starting value 1.
            hitsSlider.Data = new int[] { 1, 2, 5, 10, 25, 50, 99 };
            hitsSlider.CurrentIndex = 0;
            hitsSlider.CurrentValue = 1;

            // Lets the bubbles engine open the binocular bubble against this panel later, as the
            // visibility handler asks for by name.
            DLPBubblesEngine.Instance.RegisterBubble(BinocularBubble, this);
            this.IsVisibleChanged += ScanSummaryPanel_2_IsVisibleChanged;
        }

        /// <summary>
        /// The view model declared among the resources (a resource gets no field of its own).
        /// </summary>
        private ScanSummaryViewModel_2 ViewModel
        {
            // Looked up on every access, so the key "ViewModel" must exist in the control's
            // resources or the cast fails.
            get { return (ScanSummaryViewModel_2)Resources["ViewModel"]; }
        }

        public Scan SelectedScan
        {
            get { return (Scan)GetValue(SelectedScanProperty); }
            set { SetValue(SelectedScanProperty, value); }
        }

        public ScanHistory SelectedScanHistory
        {
            get { return (ScanHistory)GetValue(SelectedScanHistoryProperty); }
            set { SetValue(SelectedScanHistoryProperty, value); }
        }

        /// <summary>
        /// A plain property, not a dependency property: set by grid selection, cleared when the
        /// scan changes, and read when the panel is shown again.
        /// </summary>
        public Share SelectedShare { get; set; }

        private void LineChartSeriesProp_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Must run before Palette.Clear below, otherwise there would be no entry left to copy.
            if (paletteElementBackup == null)
                paletteElementBackup = LineChartControl.Palette[0];

            // One entry more than there are series: with 3 series the palette gets 4 entries using
            // colours 0 to 3.
            int paletteSize = (sender as ObservableCollection<ISeries>).Count + 1;
            LineChartControl.Palette.Clear();
            for (int i = 0; i < paletteSize; i++)
            {
                ResourceDictionary entry = new ResourceDictionary();
                // Each entry copies every key of the saved entry, then has only its DataPointStyle
                // replaced with a new colour.
                foreach (object key in paletteElementBackup.Keys)
                    entry[key] = paletteElementBackup[key];
                entry["DataPointStyle"] = GetNewDataPointStyle(PaletteHelper.GetColor(i));
                LineChartControl.Palette.Add(entry);
            }
        }

        private static Style GetNewDataPointStyle(Color color)
        {
            // Data points get the palette colour with a thin white border; the template setter is
            // given a null value.
            Style style = new Style(typeof(DataPoint));
            style.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(color)));
            style.Setters.Add(new Setter(Control.BorderBrushProperty, new SolidColorBrush(Colors.White)));
            style.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(0.1)));
            style.Setters.Add(new Setter(Control.TemplateProperty, null));
            return style;
        }

        private void HistorySelectorCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is chosen, and that case leaves the stored index on
            // the master page unchanged.
            if (HistorySelectorCombo.SelectedIndex > -1)
                MasterPage.CurrentMasterPage.CurrentHistoryIndex = HistorySelectorCombo.SelectedIndex;
            SelectFirstRow();
        }

        private void ScanSummaryPanel_2_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // When shown again, the grid row whose ShareName equals the remembered share's
                // UncPath is selected again; with no remembered share the single-row rule in
                // SelectFirstRow applies.
                if (SelectedShare != null && SelectedShare.Host != null)
                {
                    DataGridPointByShares point = ViewModel.DataGridDataByShares
                        .FirstOrDefault(x => x.ShareName == SelectedShare.UncPath);
                    if (point != null)
                    {
                        point.IsSelected = true;
                        StatsGrid.SelectedIndex = StatsGrid.Items.IndexOf(point);
                    }
                }
                else
                {
                    SelectFirstRow();
                }

                // The binocular bubble is requested only while a target-grid item is selected, and
                // the setting is saved at once so the flag persists.
                if (ViewModel.TargetGridSelectedItem != null && this.IsVisible)
                {
                    DLPBubblesEngine.Instance.AskToOpenBubble("BinocularBubble");
                    Settings.Default.Bub_FirstBinocularClicked = true;
                    Settings.Default.Save();
                }
            }
            else
            {
                // Hiding the panel closes the reprofile bubble so it does not stay open over
                // another screen.
                DLPBubblesEngine.Instance.CloseBubble("ShareReprofileCellBubble");
            }
        }

        private void SelectFirstRow()
        {
            // Selects only when the grid holds exactly one share and it has hits; with two or more
            // shares, or zero hits, nothing is selected.
            if (ViewModel.DataGridDataByShares != null
                && ViewModel.DataGridDataByShares.Count == 1
                && ViewModel.DataGridDataByShares[0].HitCount > 0)
            {
                DataGridPointByShares first = ViewModel.DataGridDataByShares.First();
                first.IsSelected = true;
                StatsGrid.SelectedIndex = 0;
            }
        }

        private void Items_CurrentChanged(object sender, EventArgs e)
        {
            // Restores the history index stored on the master page; if it lies outside the list,
            // for example index 5 with 3 items, the first item is chosen instead.
            if (HistorySelectorCombo.Items.Count > 0 && MasterPage.CurrentMasterPage.CurrentHistoryIndex > -1)
            {
                if (HistorySelectorCombo.Items.Count <= MasterPage.CurrentMasterPage.CurrentHistoryIndex)
                    HistorySelectorCombo.SelectedIndex = 0;
                else
                    HistorySelectorCombo.SelectedIndex = MasterPage.CurrentMasterPage.CurrentHistoryIndex;
            }
        }

        private static void SelectedScanChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScanSummaryPanel_2 panel = d as ScanSummaryPanel_2;
            if (panel == null)
                return;

            // Unsubscribe from the old scan before replacing it, so its state changes no longer
            // drive this panel's status label.
            if (panel.ViewModel.Scan != null)
                panel.ViewModel.Scan.ScanStateChanged -= panel.Scan_ScanStateChanged;

            panel.ViewModel.Scan = e.NewValue as Scan;

            if (panel.ViewModel.Scan != null)
                panel.ViewModel.Scan.ScanStateChanged += panel.Scan_ScanStateChanged;

            panel.SelectFirstRow();
            if (panel.ViewModel.Scan != null)
                panel.emptyHistoryReplacer.Content = string.Format("{0} - Scan Has Not Run", panel.ViewModel.Scan.Name);
            // The remembered share belonged to the previous scan, so it is cleared.
            panel.SelectedShare = null;
        }

        public void Scan_ScanStateChanged(Scan.States state)
        {
            // Every state other than Done shows as running, and Done resets the label.
            if (state != Scan.States.Done)
                ScanStatusLabel.CurrentState = ScanState.Running;
            else
                ScanStatusLabel.CurrentState = ScanState.NotSet;
        }

        private static void SelectedScanHistoryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScanSummaryPanel_2 panel = d as ScanSummaryPanel_2;
            if (panel != null)
                panel.ViewModel.ScanHistory = e.NewValue as ScanHistory;
        }

        private void StatsGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (StatsGrid.SelectedIndex != -1)
            {
                // Double-click opens details for whichever row is selected, not necessarily the
                // row under the pointer.
                DataGridPointByShares point = StatsGrid.Items[StatsGrid.SelectedIndex] as DataGridPointByShares;
                ViewModel.DoShowDetails(point);
            }
        }

        private void StatsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (StatsGrid.SelectedIndex == -1)
                return;

            DataGridPointByShares selectedPoint = StatsGrid.Items[StatsGrid.SelectedIndex] as DataGridPointByShares;
            // Maps the grid row back to the scan target with the same UncPath; the Find result is
            // used without a null check.
            SelectedShare = ViewModel.Scan.Targets.Find(x => x.Share.UncPath == selectedPoint.ShareName).Share;

            if (!keyHandler)
            {
                // Attached to the master page rather than the grid so arrow keys move the
                // selection even when the grid lacks focus.
                MasterPage.CurrentMasterPage.PreviewKeyDown += ScanSummaryPanel_2_KeyDown;
                keyHandler = true;
            }
        }

        private void ScanSummaryPanel_2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Down && e.Key != Key.Up)
                return;

            // Moves one row at a time and stops at either end; it does nothing when the scans
            // panel has focus, so arrow keys there are left alone, and it does not mark the key as
            // handled.
            if (this.IsVisible
                && StatsGrid.SelectedItem != null
                && StatsGrid.SelectedIndex > -1
                && StatsGrid.Items.Count > 1
                && !MasterPage.CurrentMasterPage.ScansPanel.IsKeyboardFocusWithin)
            {
                if (e.Key == Key.Down && StatsGrid.SelectedIndex < StatsGrid.Items.Count - 1)
                    StatsGrid.SelectedIndex += 1;
                if (e.Key == Key.Up && StatsGrid.SelectedIndex > 0)
                    StatsGrid.SelectedIndex -= 1;
            }
        }

        private void customPieLegendDataGrid_LoadingRow_1(object sender, DataGridRowEventArgs e)
        {
            try
            {
                ScanSummaryViewModel_2.CriteriaGridDataPoint point = e.Row.Item as ScanSummaryViewModel_2.CriteriaGridDataPoint;

                // A row whose key is empty and value is -1 is a separator: drawn as a thin grey
                // line that ignores the mouse.
                if (point.Data.Key == "" && point.Data.Value == -1)
                {
                    e.Row.MaxHeight = 2d;
                    e.Row.Background = new SolidColorBrush(Colors.Gray);
                    e.Row.IsHitTestVisible = false;
                }

                bool separatorPassed = false;
                int colorIndex;
                // Finds the row's position in the criteria list while skipping separators; once a
                // separator has been passed, the index drops by one so colours continue without a
                // gap. With rows A, B, separator, C, row C breaks at position 3 and gets colour 2.
                for (colorIndex = 0; colorIndex < ViewModel.CriteriaGridData.Count; colorIndex++)
                {
                    ScanSummaryViewModel_2.CriteriaGridDataPoint current = ViewModel.CriteriaGridData[colorIndex];
                    if (current.Data.Key == "" && current.Data.Value == -1)
                    {
                        separatorPassed = true;
                        continue;
                    }
                    if (ReferenceEquals(current, point))
                        break;
                }

                // The separator row never matches in the loop, so its index runs to the list's
                // count before this decrement.
                if (separatorPassed)
                    colorIndex--;

                if (colorIndex >= 0)
                    e.Row.Foreground = new SolidColorBrush(PaletteHelper.GetColor(colorIndex));
            }
            catch
            {
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image image = sender as Image;
            if (image == null)
                return;

            DataGridPointByShares point = image.DataContext as DataGridPointByShares;
            // The detail view opens only when the row's point is already selected; clicking the
            // icon of an unselected row does nothing.
            if (point != null && point.IsSelected)
                ViewModel.DoShowDetailsFromTargetGrid();
        }

        private void CriteriaImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image image = sender as Image;
            if (image == null)
                return;

            ScanSummaryViewModel_2.CriteriaGridDataPoint point = image.DataContext as ScanSummaryViewModel_2.CriteriaGridDataPoint;
            // Same rule as the target grid: the criteria row must already be selected.
            if (point != null && point.IsSelected)
                ViewModel.DoShowDetailsFromCriteriaGrid();
        }

        private void SelectedTargetName_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            if (textBlock == null)
                return;

            // Bound in code with the view model as explicit source; one-way, so the text block
            // never writes back.
            Binding binding = new Binding("CurrentTargetString");
            binding.Mode = BindingMode.OneWay;
            binding.Source = ViewModel;
            BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, binding);
        }

        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            // The sender is the hosting Grid, not a TextBlock; its first child is shown while the
            // pointer is over it.
            Grid grid = sender as Grid;
            if (grid != null && grid.Children != null && grid.Children.Count > 0 && grid.Children[0] is TextBlock)
                ((FrameworkElement)grid.Children[0]).Visibility = Visibility.Visible;
        }

        private void TextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid grid = sender as Grid;
            // Hidden rather than Collapsed keeps the text's layout space, so the row does not
            // change size on hover.
            if (grid != null && grid.Children != null && grid.Children.Count > 0 && grid.Children[0] is TextBlock)
                ((FrameworkElement)grid.Children[0]).Visibility = Visibility.Hidden;
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            if (textBlock == null)
                return;

            ScanSummaryViewModel_2.CriteriaGridDataPoint point = textBlock.DataContext as ScanSummaryViewModel_2.CriteriaGridDataPoint;
            if (point != null)
            {
                // Toggles whether this criterion is hidden, then asks the view model to apply the
                // change.
                point.IsHidden = !point.IsHidden;
                ViewModel.DoRefreshShowHideCriteria();
            }
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time and returns the first ancestor of type T,
        /// or null once the root is passed.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            if (parent == null)
                return default(T);

            T typedParent = parent as T;
            if (typedParent != null)
                return typedParent;

            return FindVisualParent<T>(parent);
        }

        private void StatsGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;
            // Only acts when the grid already has a selection; the first click then falls through
            // to the grid's normal selection.
            if (cell != null && StatsGrid.SelectedItem != null)
            {
                DataGridRow row = FindVisualParent<DataGridRow>(cell);
                if (row != null)
                {
                    // Toggles the clicked row's selection and marks the event handled so the
                    // grid's own click handling does not override the toggle.
                    row.IsSelected = !row.IsSelected;
                    e.Handled = true;
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedScan == null)
                return;

            // The database lock is held from the lookup through SaveChanges, so the history change
            // and save are not interleaved with other users of the shared context.
            lock (DLPDbContext.Instance.DbLock)
            {
                // The scan is re-read from the shared context by Id, so changes are made to the
                // tracked entity.
                Scan scan = DLPDbContext.Instance.Scans.FirstOrDefault(s => s.Id == SelectedScan.Id);
                if (scan == null)
                    return;

                ScanSummaryViewModel_2.HistorySelectorModel model = (sender as Image).DataContext as ScanSummaryViewModel_2.HistorySelectorModel;
                if (model == null || model.History == null)
                    return;

                MessageDialog dialog = new MessageDialog
                {
                    Kind = MessageDialog.DialogKind.dkYesNo,
                    Title = "Confirmation",
                    Prompt = string.Format("Are you sure you want to delete \"{0}\" scan data from {1:g}?", scan.Name, model.History.ScanDateTime)
                };
                bool? answer = dialog.ShowDialog();
                if (answer != true)
                    return;

                // If the entry being deleted is the one on display, the view model's history is
                // cleared first.
                if (model.History.Equals(ViewModel.ScanHistory))
                    ViewModel.ScanHistory = null;

                // Deleting the newest run moves the last-scan date back to the latest remaining
                // run; when no other run remains, Max throws on the empty sequence and the date
                // stays DateTime.MinValue.
                if (scan.LastScanDateTime == model.History.ScanDateTime)
                {
                    DateTime lastScanDate = DateTime.MinValue;
                    try
                    {
                        lastScanDate = scan.HistoryList
                            .Where(h => h.ScanDateTime != model.History.ScanDateTime)
                            .Max(h => h.ScanDateTime);
                    }
                    catch
                    {
                    }
                    scan.LastScanDateTime = lastScanDate;
                }

                scan.HistoryList.Remove(model.History);
                DLPDbContext.Instance.SaveChanges();
            }

            // Raised after the lock is released, so the history selector reloads its items.
            ViewModel.NotifyPropertyChanged("HistoryItems");
        }

        private void ScanSummary_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each visibility change, shown or hidden, makes the history list reload.
            ViewModel.NotifyPropertyChanged("HistoryItems");
        }
    }
}

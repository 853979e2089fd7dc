/*
 * Keeps the IsUserVisible flag of each target-status row's view model in step with whether that
 * row is on screen in the grouped DataGrid. While rows load, those that fit in the first screen
 * are flagged. On every scroll or resize, the viewport is hit-tested from bottom to top to rebuild
 * the visible set. Items that are newly in view are flagged, and items that left the view are
 * cleared. Both paths share _currentlyVisibleItems and queue their work on the dispatcher at
 * Render priority.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Generic;
using System;

namespace DLPConsoleWPF.Screens.ScanStatus
{
	/// <summary>
	/// Logika interakce pro ScanStatusGrid.xaml
	/// </summary>
	public partial class ScanStatusGrid : UserControl
	{
	    /// <summary>
	    /// Items currently flagged visible by either path; UpdateListOfVisible snapshots it to find
	    /// which items to un-flag.
	    /// </summary>
	    private HashSet<TargetStatusViewModel> _currentlyVisibleItems = new HashSet<TargetStatusViewModel>();

        public ScanStatusGrid()
		{
			this.InitializeComponent();
            // Rows are grouped first by CompletedState, then by Host within each state.
            grid.Items.GroupDescriptions.Add(new PropertyGroupDescription("CompletedState"));
            grid.Items.GroupDescriptions.Add(new PropertyGroupDescription("Host"));
		}

	    private void Grid_OnLoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Queued on the dispatcher rather than run inside the event handler.
            Dispatcher.BeginInvoke(new Action(() => 
                {
                        // Treats each row as 25 units tall: for example, a 500-high grid gives 20,
                        // so only rows with an index below 20 are flagged while loading.
                        double completedJobsPerScreen = grid.ActualHeight / 25;

                        if (e != null && e.Row != null && e.Row.DataContext != null && e.Row.GetIndex() < completedJobsPerScreen && e.Row.DataContext is TargetStatusViewModel)
                        {
                            ((TargetStatusViewModel)e.Row.DataContext).IsUserVisible = true;
                            _currentlyVisibleItems.Add((TargetStatusViewModel)e.Row.DataContext);
                        }

                        grid.UpdateLayout();

                }),
                DispatcherPriority.Render);
	    }
	    
        
        private void UpdateListOfVisible(ScrollViewer sv)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                HashSet<TargetStatusViewModel> toShowItemsPreviously = new HashSet<TargetStatusViewModel>(_currentlyVisibleItems.ToList());
                _currentlyVisibleItems.Clear();
                HitTestResult hitTest = null;
                int curHeight = (int)sv.ViewportHeight;
                // The probe's X is 5 units past the first three columns' combined width, so the
                // grid must have at least three columns.
                double dgColumnsWidth = grid.Columns[0].ActualWidth + grid.Columns[1].ActualWidth + grid.Columns[2].ActualWidth + 5;

                // curHeight starts at the viewport bottom and moves upward.
                while (curHeight > -25) //-25 is because there may be a header and the ViewportHeight is sometimes well above the actual visible bottom
                {
                    hitTest = VisualTreeHelper.HitTest((ItemsPresenter)sv.Content, new Point(dgColumnsWidth, sv.VerticalOffset + curHeight));

                    if (hitTest != null)
                    {
                        // A Border that is not bound to a row item moves the probe up only one
                        // unit, so the next row is not stepped over.
                        if (hitTest.VisualHit is Border && !(((Border) hitTest.VisualHit).DataContext is TargetStatusViewModel))
                        {
                            curHeight--;
                            continue;
                        }
                        else if ((hitTest.VisualHit is FrameworkElement) && (hitTest.VisualHit as FrameworkElement).DataContext is TargetStatusViewModel)
                        {
                            TargetStatusViewModel item = (hitTest.VisualHit as FrameworkElement).DataContext as TargetStatusViewModel;
                            _currentlyVisibleItems.Add(item);
                        }
                    }

                    // Steps 20 units per probe, less than the 25 used as the row height in
                    // Grid_OnLoadingRow.
                    curHeight-=20;
                }

                // For example, previous {A,B,C} and current {B,C,D} leave {A}, which is un-flagged
                // below.
                toShowItemsPreviously.ExceptWith(_currentlyVisibleItems); //remove the items which are both in the currently and "previously" visible hash - these items will stay visible

                // set all rows visible which should be visible
                foreach (TargetStatusViewModel vm in _currentlyVisibleItems)
                {
                    vm.IsUserVisible = true;
                }

                foreach (TargetStatusViewModel vm in toShowItemsPreviously)
                {
                    vm.IsUserVisible = false;
                }

                // Forces a layout pass right after the flags change.
                grid.UpdateLayout();

            }), DispatcherPriority.Render);
        }

        /// <summary>
        /// The sender is used as the ScrollViewer to probe; a scroll or a resize both change which
        /// rows fit.
        /// </summary>
        private void DG_ScrollViewer_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateListOfVisible(sender as ScrollViewer);
        }

        private void DG_ScrollViewer_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateListOfVisible(sender as ScrollViewer);
        }
	}
}

/*
 * Shows the run state of the scan set through SelectedScan: a change of that property moves the
 * state and mode event subscriptions from the previous scan to the new one, hands the scan to the
 * controller and to the status grid's view model, and sets whether a finished dialog appears.
 * State events then drive ScanStatusLabel, and when the label reports completion the main window
 * is restored and the console navigates to the Overview page.
 */
using DLPConsoleWPF.Controls;
using DLPConsoleWPF.Common;
using DLPConsoleWPF.Core;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DLPConsoleWPF.Screens.ScanStatus;

namespace DLPConsoleWPF.Screens
{
    public partial class ScanStatusPanel
    {
        public ScanStatusPanel()
        {
            InitializeComponent();
        }

        public Scan SelectedScan
        {
            get { return (Scan) GetValue(SelectedScanProperty); }
            set { SetValue(SelectedScanProperty, value); }
        }

        public static readonly DependencyProperty SelectedScanProperty =
            DependencyProperty.Register("SelectedScan", typeof(Scan), typeof(ScanStatusPanel),
                new UIPropertyMetadata(new PropertyChangedCallback(SelectedScanChanged)));
 
        /// <summary>
        /// The controller's Scan still holds the previous scan here, so it is used to unsubscribe
        /// before being replaced; a null new value leaves no subscriptions and a null scan in the
        /// grid.
        /// </summary>
        private static void SelectedScanChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var statusPanel = d as ScanStatusPanel;
            if (statusPanel != null)
            {
                var scan = e.NewValue as Scan;
                if (statusPanel.scanController.Scan != null)
                {
                    statusPanel.scanController.Scan.ScanStateChanged -= statusPanel.scan_ScanStateChanged;
                    statusPanel.scanController.Scan.ScanModeChanged -= statusPanel.scan_ScanModeChanged;
                }
                statusPanel.scanController.Scan = scan;
                if (statusPanel.scanController.Scan != null)
                {
					// The finished dialog shows for every mode except Silent; scan_ScanModeChanged
					// keeps this in step when the mode changes later.
					statusPanel.ScanStatusLabel.ShowScanFinishedDialog = (statusPanel.scanController.Scan.CurrentMode != Scan.Modes.Silent);
                    statusPanel.scanController.Scan.ScanStateChanged += statusPanel.scan_ScanStateChanged;
                    statusPanel.scanController.Scan.ScanModeChanged += statusPanel.scan_ScanModeChanged;
                }
                // Don't bind the viewmodel directly, because of the constructor injecting the current scan
                statusPanel.scanStatusGrid.ViewModel.CurrentScan = scan;
            }
        }

        private void scan_ScanModeChanged(Scan.Modes mode)
        {
            this.ScanStatusLabel.ShowScanFinishedDialog = (mode != Scan.Modes.Silent);
        }

		/// <summary>
		/// Runs synchronously on the UI thread via Dispatcher.Invoke. InProgress shows Running;
		/// Done shows StoppedByUser if any target's progress is Interrupted, else Finished; other
		/// states leave the label unchanged.
		/// </summary>
		private void scan_ScanStateChanged(Scan.States state)
		{
			Dispatcher.Invoke((System.Action<Scan.States>)((s) =>
			{
				if (s == Scan.States.InProgress)
				{
					this.ScanStatusLabel.CurrentState = DLPConsoleWPF.Controls.ScanState.Running;
				}
				if (s == Scan.States.Done)
				{
					if (SelectedScan.Targets.Any(x => x.Progress != null && x.Progress.Status == DLPCommon.ScanStatus.Interrupted))
						this.ScanStatusLabel.CurrentState = DLPConsoleWPF.Controls.ScanState.StoppedByUser;
					else
					this.ScanStatusLabel.CurrentState = DLPConsoleWPF.Controls.ScanState.Finished;
				}
			}), state);
		}

		/// <summary>
		/// Restores a minimized main window before focusing the label and navigating to Overview.
		/// </summary>
		private void ScanStatusLabel_Finished(object sender, System.EventArgs e)
		{
            if( Application.Current.MainWindow.WindowState == WindowState.Minimized )
                Application.Current.MainWindow.WindowState = WindowState.Normal;
			this.ScanStatusLabel.Focus();
			Commands.Navigate.Execute("Overview", null);
		}
    }
}

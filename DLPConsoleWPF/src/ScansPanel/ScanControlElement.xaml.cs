/*
 * A WPF user control that holds a scan view model in a dependency property and turns its play,
 * pause, stop and rescan button clicks into calls on that model's scan. Each handler reads
 * ScanVM.Scan directly, so the property must be set before any button is clicked.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using DLPCommon;
using NLog;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Dialogs;

namespace DLPConsoleWPF.ScansPanel
{
    /// <summary>
    /// Interaction logic for ScanControlElement.xaml
    /// </summary>
    public partial class ScanControlElement : UserControl
    {
        /// <summary>
        /// The property is registered under the name ScanVM, matching the CLR wrapper below, and
        /// PropChanged is called whenever its value changes.
        /// </summary>
        public static readonly DependencyProperty ScanProperty =
           DependencyProperty.Register("ScanVM", typeof(ScanViewModel), typeof(ScanControlElement),
            new UIPropertyMetadata(new PropertyChangedCallback(PropChanged)));

        public ScanControlElement()
        {
            InitializeComponent();
        }

        public ScanViewModel ScanVM
        {
            get { return (ScanViewModel)GetValue(ScanProperty); }
            set { SetValue(ScanProperty, value); }
        }

        public static void PropChanged(DependencyObject prop, DependencyPropertyChangedEventArgs args)
        {
            object oldValue = args.OldValue;
            object newValue = args.NewValue;
        }

        #region Control buttons event handlers
        private void PlayButtonClick(object sender, RoutedEventArgs e)
        {
            // Play resumes when any target reports Paused; targets with no Progress yet are
            // ignored by this check.
            if (ScanVM.Scan.Targets.Any(z => (z.Progress != null) && (z.Progress.Status == ScanStatus.Paused)))
            {
                ScanVM.Scan.Resume();
                return;
            }

            // With no paused target, the scan starts from the beginning in Normal mode.
            ScanVM.Scan.Start(Scan.Modes.Normal);
        }

        private void PauseButtonClick(object sender, RoutedEventArgs e)
        {
            ScanVM.Scan.Pause();
            // The paused UI state is set right after the pause call.
            ScanVM.UIState = ScanUIState.Paused;
        }

        private void StopButtonClick(object sender, RoutedEventArgs e)
        {
            ScanVM.Scan.Stop();
        }

        private void RescanButtonClick(object sender, RoutedEventArgs e)
        {
            // If the list is empty, or every target has no Progress or reports NoError, the info
            // dialog is shown and no rescan starts.
            List<ScanTarget> targets = ScanVM.Scan.Targets;

            // Check if there are targets with errors to scan
            if (targets.All(t => t.Progress == null || t.Progress.Error == Errors.NoError))
            {
                var dlg = new MessageDialog() 
                { Title = "Info", Prompt = "Scan doesn't contain access denied or offline targets", Kind = MessageDialog.DialogKind.dkOK };
                dlg.ShowDialog();
                return;
            }

            // Restart scan with target errors flag
            ScanVM.Scan.Start(Scan.Modes.OnlyErrorTargets);
        }
        #endregion
    }
}

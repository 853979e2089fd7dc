/*
 * Code-behind for the criteria settings control. It sets up a hits slider with fixed steps and
 * passes its changes to the view model. While the scans panel's view model reports active scans,
 * it shows a 25-pixel warning row and disables the whole control. The constructor applies the
 * current scan state once and then follows later IsActiveScans changes through PropertyChanged.
 * The other handlers pass checkbox, visibility, description-size and Delete-key events on to the
 * view model.
 */
using System.Windows;
using DLPConsoleWPF.Controls;
using DLPConsoleWPF.ScansPanel;
using System.ComponentModel;

namespace DLPConsoleWPF.Screens
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using DLPConsoleWPF.Controls;
    using System.Windows.Media.Effects;
    using System.ComponentModel;
    using DLPConsoleWPF.Core;
    using DLPConsoleWPF.Screens.CriteriaSettings;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for CriteriaSettingsPanel.xaml
    /// </summary>
    public partial class CriteriaSettingsPanel : UserControl
    {
        public CriteriaSettingsPanel()
        {
            this.InitializeComponent();
            // The slider moves through these seven values by index, so index 0 and value 1 are set
            // together to start both on the first step.
            hitsSlider.Data = new[] { 1, 2, 5, 10, 25, 50, 99 };
            hitsSlider.CurrentIndex = 0;
            hitsSlider.CurrentValue = 1;

            ViewModel.HitsSlider = hitsSlider;

            // From here on every slider change goes straight to the view model's handler.
            hitsSlider.OnHitFilterSliderValueChanged = ViewModel.OnHitsSliderValueChanged;

            // With no master page there is no scans panel to watch, so active-scan state is never
            // tracked for this instance.
            if (MasterPage.CurrentMasterPage == null)
                return;

            var sp = MasterPage.CurrentMasterPage.ScansPanel.DataContext as ScansPanelViewModel;

            if (sp != null)
            {
                sp.PropertyChanged += new PropertyChangedEventHandler(sp_PropertyChanged);
                // PropertyChanged only reports later changes, so the current state is applied once
                // here.
                if (sp.IsActiveScans)
                {
                    ShowActiveScanNotification();
                }
                else
                {
                    HideActiveScanNotification();
                }
            }
        }

        private void HideActiveScanNotification()
        {
            // Dispatcher.Invoke runs the change on the UI thread and waits for it, so both helpers
            // can be called from a PropertyChanged raised on another thread.
            Dispatcher.Invoke(new Action(() =>
            {
                ActiveScanWarningRow.Height = new GridLength(0);
                IsEnabled = true;

            }));
        }

        private void ShowActiveScanNotification()
        {
            Dispatcher.Invoke(new Action(() =>
                {
                    // Disabling the UserControl also disables every child control, which blocks
                    // edits while a scan runs.
                    ActiveScanWarningRow.Height = new GridLength(25);
                    IsEnabled = false;
                }));
        }

        private void sp_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes to any other property of the scans view model are ignored.
            if (e.PropertyName == "IsActiveScans")
            {
                var sp = sender as ScansPanelViewModel;
                if (sp != null)
                {
                    if (sp.IsActiveScans)
                    {
                        ShowActiveScanNotification();
                    }
                    else
                    {
                        HideActiveScanNotification();
                    }
                }
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all on focus lets typing replace the old value instead of adding to it.
            if (sender is TextBox)
            {
                ((TextBox)sender).SelectAll();
            }
            else if (sender is PasswordBox)
            {
                ((PasswordBox)sender).SelectAll();
            }
        }

        private void OnDescriptionSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var txb = sender as TextBlock;

            if (txb == null)
                return;
            
            ViewModel.DescriptionWidth = txb.ActualWidth;

            // Measuring with unlimited space gives the width the text would need untrimmed. For
            // example, ActualWidth 120 and desired width 180 means the text is cut off, so the
            // tooltip is turned on.
            txb.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            var desiredWidth = txb.DesiredSize.Width;

            ViewModel.IsTooltipEnabled = txb.ActualWidth < desiredWidth;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The slider mode switches only while ChangingSelectedCriteria is false, so checkbox
            // changes the view model flags as part of a selection change leave the slider alone.
            if (ViewModel.ChangingSelectedCriteria == false)
            {
                ViewModel.SetDistinctModeSlider();
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (ViewModel.ChangingSelectedCriteria == false)
            {
                ViewModel.SetSimpleModeSlider();
            }
        }

        private void Root_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // For IsVisibleChanged, NewValue is a boxed bool.
            ViewModel.IsCriteriaSettingsPanelVisible = (bool)e.NewValue;
        }

        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Delete:
                    // This uses DataContext rather than ViewModel, so if DataContext is of another
                    // type, Delete does nothing.
                    var vm = DataContext as CriteriaSettingsPanelViewModel;
                    if (vm != null)
                    {
                        vm.RemoveCriteriaCommand.Execute(null);
                    }
                    break;
                // Other keys return without marking the event handled.
                default:
                    return;
            }
        }
    }
}

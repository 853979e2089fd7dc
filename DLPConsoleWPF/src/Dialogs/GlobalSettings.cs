/*
 * Runs the settings window: a borderless window that moves and resizes itself from mouse events on
 * its main border, remembers its placement in user settings, and decides on close whether to keep
 * or discard edits. Edits are tracked through the SettingChanged flag, which is raised by
 * user-setting changes and by Entity Framework state changes once the window has loaded. The close
 * button asks whether to save only when that flag is set. OK saves the local config and user
 * settings, and Cancel reverts both. Placement is restored in the constructor and saved again when
 * the window closes.
 */
namespace DLPConsoleWPF.Dialogs
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Data;
    using System.Data.Entity.Core.Objects;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using DLPConsoleWPF;
    using DLPConsoleWPF.Common;
    using DLPConsoleWPF.Core;
    using DLPConsoleWPF.ScansPanel;
    using DLPConsoleWPF.Screens;
    using DLPConsoleWPF.Screens.AdvancedSettings;
    using DLPConsoleWPF.Screens.CriteriaSettings;
    using DLPConsoleWPF.Screens.LicensingSettings;
    using DLPConsoleWPF.Properties;

    public partial class GlobalSettings : Window
    {
        /// <summary>
        /// Set by setting or entity-state change events and by the pattern check in OnCloseButton;
        /// within this class it is only ever set to true, so once raised it stays raised.
        /// </summary>
        private bool settingChanged;
        private int _pageToShow;
        /// <summary>
        /// Holds the cursor that was showing before a drag, so it can be put back after DragMove
        /// returns.
        /// </summary>
        private Cursor cursorStore;
        /// <summary>
        /// Reference points for a resize: they start as the window's actual size and then follow
        /// the pointer, so each move applies only the distance since the previous event.
        /// </summary>
        private double lastHeight;
        private double lastWidth;

        public GlobalSettings()
        {
            this.InitializeComponent();
            this.SizeChanged += new SizeChangedEventHandler(this.GlobalSettings_SizeChanged);
            base.LocationChanged += new EventHandler(this.GlobalSettings_LocationChanged);
            base.ContentRendered += new EventHandler(this.GlobalSettings_ContentRendered);
            // Hooked on the preview of the button-up event so the in-use check runs before the
            // remove button handles its click, and can stop it by marking the event handled.
            this.CriteriaSettings.AddRemovePanel.MinusButton.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(this.MinusButton_PreviewMouseDown);
            // Geometry is restored before the window is shown, so a saved position replaces the
            // default startup location.
            this.LoadGeometry();
            this.Closing += new CancelEventHandler(this.GlobalSettings_Closing);
        }

        private void BorderMouseDown(object sender, MouseButtonEventArgs e)
        {
            Border border = sender as Border;
            // Only left presses on the border named mainBorder start a move or resize; the event
            // is marked handled in every case.
            if ((e.ChangedButton == MouseButton.Left) && ((border != null) && (border.Name == "mainBorder")))
            {
                Point position = e.MouseDevice.GetPosition(this);
                // The top 40 pixels act as a title strip. A double-click fills the work area less
                // a 10-pixel margin on each side, so a 1920 by 1040 work area gives a 1900 by 1020
                // window at 10,10. A single press drags the window.
                if (position.Y < 40.0)
                {
                    if (e.ClickCount > 1)
                    {
                        base.Width = SystemParameters.WorkArea.Width - 20.0;
                        base.Height = SystemParameters.WorkArea.Height - 20.0;
                        base.Left = 10.0;
                        base.Top = 10.0;
                    }
                    else
                    {
                        this.cursorStore = base.Cursor;
                        base.Cursor = Cursors.SizeAll;
                        // DragMove returns only after the button is released, so the cursor is
                        // restored once the drag is finished.
                        this.DragMove();
                        base.Cursor = this.cursorStore;
                    }
                }
                else
                {
                    this.cursorStore = base.Cursor;
                    // Capture keeps MouseMove events arriving while the pointer leaves the window
                    // during a resize; the cursor chosen below is what mainBorder_MouseMove reads
                    // to know which edges to move.
                    this.mainBorder.CaptureMouse();
                    this.lastHeight = base.ActualHeight;
                    this.lastWidth = base.ActualWidth;
                    // The 30-pixel bands along the right and bottom edges pick the resize mode:
                    // both bands mean the corner, otherwise width or height alone; a press
                    // elsewhere leaves the cursor unchanged and so resizes nothing.
                    if ((position.X > (base.ActualWidth - 30.0)) && (position.Y > (base.ActualHeight - 30.0)))
                    {
                        base.Cursor = Cursors.SizeNWSE;
                    }
                    else if (position.X > (base.ActualWidth - 30.0))
                    {
                        base.Cursor = Cursors.SizeWE;
                    }
                    else if (position.Y > (base.ActualHeight - 30.0))
                    {
                        base.Cursor = Cursors.SizeNS;
                    }
                }
            }
            e.Handled = true;
        }

        private void Default_SettingChanging(object sender, SettingChangingEventArgs e)
        {
            this.SettingChanged = true;
        }

        private void GlobalSettings_ContentRendered(object sender, EventArgs e)
        {
            // Runs once: the handler removes itself so later renders do not reset the tab or the
            // criteria selection.
            this.contentTabControl.SelectedIndex = this._pageToShow;
            base.ContentRendered -= new EventHandler(this.GlobalSettings_ContentRendered);
            base.Dispatcher.Invoke(new Action(() =>
            {
                // Selects the first criterion of the first user category, falling back to the
                // first system category; if both are empty, nothing is selected.
                if ((this.CriteriaSettings.ViewModel.CriteriaTreeViewModel.MyCriteria.Count > 0) && (this.CriteriaSettings.ViewModel.CriteriaTreeViewModel.MyCriteria.First<CriteriaCategoryViewModel>().Children.Count > 0))
                {
                    this.CriteriaSettings.ViewModel.CriteriaTreeViewModel.MyCriteria.First<CriteriaCategoryViewModel>().Children.First<CriteriaViewModel>().IsSelected = true;
                }
                else if ((this.CriteriaSettings.ViewModel.CriteriaTreeViewModel.SystemCriteria.Count > 0) && (this.CriteriaSettings.ViewModel.CriteriaTreeViewModel.SystemCriteria.First<CriteriaCategoryViewModel>().Children.Count > 0))
                {
                    this.CriteriaSettings.ViewModel.CriteriaTreeViewModel.SystemCriteria.First<CriteriaCategoryViewModel>().Children.First<CriteriaViewModel>().IsSelected = true;
                }
            }), new object[0]);
        }

        private void GlobalSettings_Closing(object sender, CancelEventArgs e)
        {
            this.SaveGeometry();
        }

        private void GlobalSettings_LocationChanged(object sender, EventArgs e)
        {
            this.UpdateValidationPopupPosition();
        }

        private void GlobalSettings_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateValidationPopupPosition();
        }

        private void LoadGeometry()
        {
            // Both values zero means no geometry has been saved yet, so the startup placement from
            // markup is kept; the int casts truncate, so sizes below 1 also count as zero.
            if (((int) Settings.Default.SettingsWidth != 0) || ((int) Settings.Default.SettingsHeight != 0))
            {
                base.WindowStartupLocation = WindowStartupLocation.Manual;
                base.Left = Settings.Default.SettingsLeft;
                base.Top = Settings.Default.SettingsTop;
                base.Width = Settings.Default.SettingsWidth;
                base.Height = Settings.Default.SettingsHeight;
                this.CriteriaSettings.CriteriaListColumn.Width = new GridLength(Settings.Default.SettingsCriteriaColumnWidth);
            }
        }

        private void mainBorder_MouseMove(object sender, MouseEventArgs e)
        {
            Point position = e.MouseDevice.GetPosition(this);
            if (this.mainBorder.IsMouseCaptured)
            {
                // While captured, the cursor set on press decides which dimension follows the
                // pointer. Example: with Height and ActualHeight 600, a move to Y 590 shrinks the
                // height by 10 to 590, and a later move to Y 610 grows it by 20 to 610.
                if ((base.Cursor == Cursors.SizeNS) || (base.Cursor == Cursors.SizeNWSE))
                {
                    double num = position.Y - this.lastHeight;
                    double height = this.Height;
                    this.Height = base.Height = height + num;
                    this.lastHeight = position.Y;
                }
                if ((base.Cursor == Cursors.SizeWE) || (base.Cursor == Cursors.SizeNWSE))
                {
                    double num2 = position.X - this.lastWidth;
                    double width = this.Width;
                    this.Width = base.Width = width + num2;
                    this.lastWidth = position.X;
                }
                // Growth is capped at the work area less 20 pixels, matching the double-click
                // size.
                if (this.Height > (SystemParameters.WorkArea.Height - 20.0))
                {
                    this.Height = SystemParameters.WorkArea.Height - 20.0;
                }
                if (this.Width > (SystemParameters.WorkArea.Width - 20.0))
                {
                    this.Width = SystemParameters.WorkArea.Width - 20.0;
                }
            }
            else
            {
                // Without capture, the same 30-pixel edge bands only preview the resize cursor on
                // hover; anywhere else the cursor reverts to the arrow.
                if ((position.X > (base.ActualWidth - 30.0)) && (position.Y > (base.ActualHeight - 30.0)))
                {
                    base.Cursor = Cursors.SizeNWSE;
                }
                else if (position.X > (base.ActualWidth - 30.0))
                {
                    base.Cursor = Cursors.SizeWE;
                }
                else if (position.Y > (base.ActualHeight - 30.0))
                {
                    base.Cursor = Cursors.SizeNS;
                }
                else
                {
                    base.Cursor = Cursors.Arrow;
                }
            }
        }

        private void mainBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing capture ends the resize, and the next move without capture picks the hover
            // cursor again.
            base.Cursor = Cursors.Arrow;
            this.mainBorder.ReleaseMouseCapture();
        }

        private void MinusButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ScansPanelViewModel scansPanelViewModel = ((base.Owner as MasterPage).ScansPanel.ScansView.DataContext) as ScansPanelViewModel;
            // Removal is blocked only when some scan is active and the selected criterion's
            // pattern belongs to an active scan; marking the event handled stops the removal
            // click.
            if (scansPanelViewModel != null && (scansPanelViewModel.GetActiveScansCount() > 0 && this.IsCurrentPatternInUse))
            {
                MessageDialog messageDialog = new MessageDialog
                                                  {
                                                      Title = "Can't remove Criteria",
                                                      Prompt = "Criteria is used in Active Scan",
                                                      Kind = MessageDialog.DialogKind.dkOK
                                                  };
                messageDialog.ShowDialog();
                e.Handled = true;
            }
        }

        private void Menu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the menu from ending up with no selection: if a change cleared it, the item
            // just removed from the selection is selected again.
            if (this.Menu.SelectedIndex == -1)
            {
                if (e.RemovedItems.Count > 0)
                {
                    this.Menu.SelectedIndex = this.Menu.Items.IndexOf(e.RemovedItems[0]);
                }
            }
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            // When SaveExtensionList returns false, DialogResult stays unset, so the window stays
            // open and nothing is saved.
            if (this.ScanDefaultsSettings.SaveExtensionList())
            {
                LocalStoredConfig.Instance.Save();
                if (this.CredentialsSettings.defaultCredentialsCombo.IsChecked == true)
                {
                    this.CredentialsSettings.defaultCredentials.Login = "";
                    this.CredentialsSettings.defaultCredentials.Password = "";
                }
                LocalStoredConfig.Instance.Save();
                Settings.Default.Save();
                // Setting DialogResult closes a window opened with ShowDialog, which raises
                // Closing and saves the geometry.
                base.DialogResult = true;
            }
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // Discards pending local-config and user-setting edits before the window closes; the
            // credentials and scan-default panels are then refreshed from the reverted data.
            LocalStoredConfig.Instance.CancelChanges();
            Settings.Default.Reload();
            base.DialogResult = false;
            this.CredentialsSettings.defaultCredentials.RefreshViewModel();
            this.ScanDefaultsSettings.RefreshContext();
        }

        private void OnCloseButton(object sender, RoutedEventArgs e)
        {
            // Starts as false rather than null, so when nothing changed the cancel path runs and
            // the window closes without asking.
            bool? nullable = false;
            // DetectChanges brings tracked pattern edits into the state manager, so a modified
            // PatternDefinition counts as a change even without a state-manager event.
            DLPDbContext.ObjectContextAdapter.ObjectContext.DetectChanges();
            if(DLPDbContext.ObjectContextAdapter.ObjectContext.ObjectStateManager.GetObjectStateEntries(System.Data.Entity.EntityState.Modified).FirstOrDefault(x => x.Entity is PatternDefinition) !=null)
                this.SettingChanged = true;
            if (this.SettingChanged)
            {
                MessageDialog dialog = new MessageDialog { Title = "Warning", Prompt = "Do you want to save changes?", Kind = MessageDialog.DialogKind.dkYesNo };
                nullable = dialog.ShowDialog();
            }
            // Yes saves through OkClick and No reverts through OnCancel; a null result from the
            // prompt runs neither, leaving the window open.
            if ((nullable.GetValueOrDefault() && nullable.HasValue))
            {
                this.OkClick(sender, e);
            }
            if ((nullable.GetValueOrDefault() == false && nullable.HasValue))
            {
                this.OnCancel(sender, e);
            }
        }

        private void ObjectStateManager_ObjectStateManagerChanged(object sender, CollectionChangeEventArgs e)
        {
            this.SettingChanged = true;
        }

        private void SaveGeometry()
        {
            Settings.Default.SettingsLeft = base.Left;
            Settings.Default.SettingsTop = base.Top;
            Settings.Default.SettingsWidth = this.Width;
            Settings.Default.SettingsHeight = this.Height;
            // Settings.Default.Save writes every user setting, not only these geometry values.
            Settings.Default.SettingsCriteriaColumnWidth = this.CriteriaSettings.CriteriaListColumn.Width.Value;
            Settings.Default.Save();
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                (sender as TextBox).SelectAll();
            }
            else if (sender is PasswordBox)
            {
                (sender as PasswordBox).SelectAll();
            }
        }

        /// <summary>
        /// Nudging HorizontalOffset up and back makes the open validation popup recompute its
        /// placement after the window moves or resizes, leaving the net offset unchanged.
        /// </summary>
        private void UpdateValidationPopupPosition()
        {
            if (this.CriteriaSettings.DistinctModeSliderValidationErrorPopup.IsOpen)
            {
                this.CriteriaSettings.DistinctModeSliderValidationErrorPopup.HorizontalOffset += 1.0;
                this.CriteriaSettings.DistinctModeSliderValidationErrorPopup.HorizontalOffset -= 1.0;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            this.SaveGeometry();
            // Geometry is saved first, so it persists even when closing is refused; invalid
            // scan-default data cancels the close.
            if (!this.ScanDefaultsSettings.IsDataValid)
            {
                e.Cancel = true;
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            this.Menu.SelectedIndex = this._pageToShow;
            Settings.Default.SettingChanging += new SettingChangingEventHandler(this.Default_SettingChanging);
            // Change detection runs before the subscription, so any state change it records at
            // load time does not set SettingChanged.
            DLPDbContext.ObjectContextAdapter.ObjectContext.DetectChanges();
            DLPDbContext.ObjectContextAdapter.ObjectContext.ObjectStateManager.ObjectStateManagerChanged += new CollectionChangeEventHandler(this.ObjectStateManager_ObjectStateManagerChanged);
        }

        public bool IsCurrentPatternInUse
        {
            get
            {
                ScansPanelViewModel datacontext;
                if (this.CriteriaSettings.ViewModel != null)
                {
                    var selectedCriteria = ((CriteriaSettingsPanelViewModel) this.CriteriaSettings.DataContext).SelectedCriteria;
                    var element = base.Owner as MasterPage;

                    if ((element != null && selectedCriteria != null))
                    {
                        datacontext = element.ScansPanel.ScansView.DataContext as ScansPanelViewModel;
                        if (datacontext != null)
                        {
                            // True when any active scan lists a pattern with the selected
                            // criterion's pattern Id. False when there is no criteria view model,
                            // no owning MasterPage, no selection or no scans view model.
                            var activeScans = datacontext.Scans.Where<ScanViewModel>(x => x.IsActive);
                            var activeScanUsing = from x in activeScans
                                where x.Scan.Patterns.Any(p => p.PatternId == selectedCriteria.Pattern.Id)
                                select x;
                            if (activeScanUsing.Count()>0)
                                return (true);
                        }
                    }
                }
                return false;
            }
        }

        public int PageToShow
        {
            get
            {
                return this._pageToShow;
            }
            set
            {
                this._pageToShow = value;
            }
        }

        public bool SettingChanged
        {
            get
            {
                return this.settingChanged;
            }
            set
            {
                this.settingChanged = value;
            }
        }
    }
}

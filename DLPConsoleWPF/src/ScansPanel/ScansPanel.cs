/*
 * Code-behind for the scans list: it reports focus and the selected scan or target to the rest of
 * the console, adds and deletes scans through routed commands bound once for the class, and runs
 * inline renaming. A rename is committed by Enter, Return, Tab or loss of keyboard focus: the
 * trimmed edit name is checked against scan names in DLPDbContext under its DbLock, then the scan
 * is updated if already stored or added if not. Escape, or an invalid name on focus loss, reverts
 * a stored scan's name or drops an unsaved one. IsEdited on each ScanViewModel and
 * ViewModel.CurrentViewModel are the state these handlers share.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Dialogs;

namespace DLPConsoleWPF.ScansPanel {
    public partial class ScansPanel {
        public delegate void GotFocusEventtHandler();
        public event GotFocusEventtHandler OnGotFocus;

        public ScansPanel() {
            InitializeComponent();
        }

        public bool IsLastActivated {
            get { return (bool)GetValue(IsLastActivatedProperty); }
            set { SetValue(IsLastActivatedProperty, value); }
        }

        public static readonly DependencyProperty IsLastActivatedProperty =
            DependencyProperty.Register("IsLastActivated", typeof(bool), typeof(ScansPanel), new UIPropertyMetadata(false));

        /// <summary>
        /// Raises OnGotFocus first, then forwards the selection: a scan view model passes its Scan,
        /// a scan target passes the host of its share, and any other selection, including none,
        /// sends nothing.
        /// </summary>
        private void ScansViewGotFocus(object sender, RoutedEventArgs e) {
            ScanViewModel scanVM;
            ScanTarget target;

            if (OnGotFocus != null) {
                OnGotFocus();
            }

            scanVM = ScansView.SelectedItem as ScanViewModel;
            if (scanVM != null) {
                ScansPanelViewModel.NotifyScanSelectionChanged.Execute(scanVM.Scan, null);
            } else {
                target = ScansView.SelectedItem as ScanTarget;
                if (target != null) {
                    ScansPanelViewModel.NotifyScanSelectionChanged.Execute(target.Share.Host, null);
                }
            }
        }

        /// <summary>
        /// Handled by any ScansPanel instance through the class bindings registered in the static
        /// constructor; each handler acts only when the sender is a ScansPanel.
        /// </summary>
        public static RoutedCommand AddScanCommand = new RoutedCommand("AddScan", typeof(ScansPanel));
        public static RoutedCommand RemoveScanCommand = new RoutedCommand("RemoveScan", typeof(ScansPanel));

        // Register command bindings
        static ScansPanel() {
            CommandManager.RegisterClassCommandBinding(typeof(ScansPanel), new CommandBinding(AddScanCommand, OnAddScanCommand));
            CommandManager.RegisterClassCommandBinding(typeof(ScansPanel), new CommandBinding(RemoveScanCommand, OnRemoveScanCommand));                
        }

        private static void OnAddScanCommand(object sender, ExecutedRoutedEventArgs e) {
            var panel = sender as ScansPanel;
            if (panel != null) {
                panel.AddScan();
            }
        }

        private static void OnRemoveScanCommand(object sender, ExecutedRoutedEventArgs e) {
            var panel = sender as ScansPanel;
            if (panel != null) {
                panel.DeleteScan();
            }
        }

        /// <summary>
        /// Creates the scan, selects it and opens its name editor at once; the scan is saved only
        /// when the rename is committed in EditItem_KeyDown or EditItem_LostKeyboardFocus.
        /// </summary>
        private void AddScan() {
            var scanModel = ViewModel.NewScan("New Scan");
            scanModel.IsSelected = true;
            scanModel.IsEdited = true;
        }

        /// <summary>
        /// Acts on the current ScansView selection; an active scan cannot be deleted and only gets
        /// an OK message, any other scan needs the user's confirmation.
        /// </summary>
        private void DeleteScan(ScanViewModel scanVM = null) {
            ScanViewModel itemToRemove = ScansView.SelectedItem as ScanViewModel;

            if (itemToRemove != null) {
                if (itemToRemove.IsActive) {

                    MessageDialog dlg = new MessageDialog {
                        Title = "Scan in use",
                        Prompt = string.Format("Can't delete active scan: '{0}'?", itemToRemove.Scan.Name),
                        Kind = MessageDialog.DialogKind.dkOK
                    };
                    dlg.ShowDialog();
                    return;
                }

                MessageDialog dlg1 = new MessageDialog {
                    Title = "Deleting scan",
                    Prompt = string.Format("Are you sure you want to delete the scan '{0}'?", itemToRemove.Scan.Name),
                    Kind = MessageDialog.DialogKind.dkYesNo
                };
                dlg1.ShowDialog();

                // Proceeds only when the dialog closed with true, that is Yes; No or a closed
                // window leaves the scan in place.
                if (dlg1.DialogResult.GetValueOrDefault() && dlg1.DialogResult.HasValue) {
                    ViewModel.RemoveScan(itemToRemove);

                    // After removal the first remaining item is selected; with no scans left, the
                    // All Hosts node of the hosts panel is selected instead.
                    if (ScansView.Items.Count > 0) {
                        var newSelection = ScansView.Items.GetItemAt(0) as ScanViewModel;
                        if (newSelection != null) {
                            ViewModel.Selected = newSelection;
                            newSelection.IsSelected = true;
                        }
                    } else {
                        MasterPage.CurrentMasterPage.hostsPanel.HostsPanelViewModel.AllHostsViewModel.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on a double click (ClickCount of 2 or more) and expects the sender to be a
        /// DockPanel; it closes every other scan's editor before opening this one.
        /// </summary>
        private void Button_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            if (e.ClickCount > 1) {
                var dockPanel = (System.Windows.Controls.DockPanel)sender;
                var scanVM = dockPanel.DataContext as ScanViewModel;
                if (scanVM != null) {
                    foreach (ScanViewModel scan in ViewModel.Scans) {
                        scan.IsEdited = false;
                    }
                    scanVM.IsEdited = true;
                }
            }
        }

        /// <summary>
        /// Enter, Return and Tab commit the edit and Escape cancels it. The scan counts as stored
        /// when its Scan object is found in DLPDbContext.Scans, which chooses between UpdateScan
        /// and AddOrUpdateScan on commit and between reverting and discarding on cancel.
        /// </summary>
        private void EditItem_KeyDown(object sender, KeyEventArgs e) {
            var textbox = (System.Windows.Controls.TextBox)sender;
            var scanVM = textbox.DataContext as ScanViewModel;

            if ((scanVM != null) && scanVM.IsEdited) {
                if (e.Key == Key.Return || e.Key == Key.Enter || e.Key == Key.Escape || e.Key == Key.Tab) {
                    if (ViewModel.CurrentViewModel == null) {
                        return;
                    }
                    Scan origScan;
                    lock (DLPDbContext.Instance.DbLock) {
                        // Taken with ToList inside DbLock; the match is by equality with the
                        // current Scan, not by name.
                        origScan = DLPDbContext.Instance.Scans.ToList().FirstOrDefault(s => s == ViewModel.CurrentViewModel.Scan);
                    }

                    bool valid = ValidateEditName(ViewModel.CurrentViewModel, origScan != null);

                    if (e.Key == Key.Return || e.Key == Key.Enter || e.Key == Key.Tab) {
                        // A name of only spaces, such as "   ", is rejected before valid is
                        // consulted, and the editor stays open.
                        if (string.IsNullOrWhiteSpace(ViewModel.CurrentViewModel.EditName.Trim())) {
                            ViewModel.CurrentViewModel.ValidationMessage = "Empty name is not allowed";
                        }
                        else if (valid) {
                            ViewModel.CurrentViewModel.ValidationMessage = string.Empty;
                            // Stores the trimmed name, so "  Q3 audit " becomes "Q3 audit" before
                            // saving.
                            ViewModel.CurrentViewModel.Name = ViewModel.CurrentViewModel.EditName.Trim();

                            if (origScan != null) {
                                DLPScansModel.Instance.UpdateScan(ViewModel.CurrentViewModel.Scan);
                            }
                            else {
                                // Detach the callback here until we save the scan
                                DLPScansModel.Instance.OnScanAdded -= ViewModel.OnScanAdded;

                                DLPScansModel.Instance.AddOrUpdateScan(ViewModel.CurrentViewModel.Scan);

                                // Attach back the callback here after the scan was saved
                                DLPScansModel.Instance.OnScanAdded += ViewModel.OnScanAdded;
                            }

                            scanVM.IsEdited = false;
                        }
                        else {
                            // A duplicate name sets a message and leaves IsEdited true, so the
                            // editor stays open for another try.
                            ViewModel.CurrentViewModel.ValidationMessage = "Scan with such a name already exists";
                        }
                    }
                        // Cancel edit
                    else if (origScan != null) {
                        // Escape on a stored scan restores EditName from Name, dropping the typed
                        // text.
                        ViewModel.CurrentViewModel.EditName = ViewModel.CurrentViewModel.Name;
                        scanVM.IsEdited = false;
                    }
                    else {
                        // Discard the new scan completely
                        ViewModel.Scans.Remove(ViewModel.CurrentViewModel);
                        scanVM.IsEdited = false;

                        // With CurrentViewModel cleared, later key and focus-loss handlers return
                        // early for this discarded scan.
                        ViewModel.CurrentViewModel = null;

                        if (ViewModel.Scans.Count < 1) {
                            // Selecting All Hosts is queued at Input priority, and the return
                            // skips the Tab and refocus handling below because the edited item has
                            // been removed.
                            Dispatcher.BeginInvoke(
                                new System.Action(() => {
                                    MasterPage.CurrentMasterPage.hostsPanel.HostsPanelViewModel.AllHostsViewModel.IsSelected = true;
                                }), System.Windows.Threading.DispatcherPriority.Input);
                            return;
                        }
                    }

                }
            }

            // have the same behavior in tab navigation between edit textbox and treeview
            if (e.Key == Key.Tab) {
                // Marking Tab handled stops the default focus move, and the Focus call below keeps
                // the caret in the textbox.
                e.Handled = true;
            }
            textbox.Focus();
        }

        private void OnEditorVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e) {
            var element = sender as FrameworkElement;
            if (element == null) {
                return;
            }
            // Focuses only while the whole panel is visible; the call is queued at Render priority
            // rather than made while the property change is being raised.
            if (this.Visibility != Visibility.Visible) {
                return;
            }
            Dispatcher.BeginInvoke(new System.Action(() => Keyboard.Focus(element)), System.Windows.Threading.DispatcherPriority.Render);
        }

        /// <summary>
        /// Returns true when the trimmed name is free. A stored scan keeping its own name passes
        /// without a query, e.g. Name "Weekly" with EditName " Weekly "; otherwise any scan in
        /// DLPDbContext with that name makes it false.
        /// </summary>
        private bool ValidateEditName(ScanViewModel scanVM, bool existingScan) {
            var editName = scanVM.EditName.Trim();
            if (existingScan && (scanVM.Name == editName)) {
                return true;
            }

            Scan origScan;
            lock (DLPDbContext.Instance.DbLock) {
                origScan = DLPDbContext.Instance.Scans.FirstOrDefault(s => s.Name == editName);
            }
            return origScan == null;
        }

        /// <summary>
        /// Commits on focus loss when the name is valid and not blank; otherwise it reverts a
        /// stored scan or drops an unsaved one, selects the first remaining scan and queues focus
        /// back to the textbox. IsEdited is cleared on every path past the early returns.
        /// </summary>
        private void EditItem_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
            var textbox = (System.Windows.Controls.TextBox)sender;
            if (textbox == null) {
                return;
            }
            var scanVM = textbox.DataContext as ScanViewModel;
            if (scanVM == null) {
                return;
            }

            if (ViewModel.CurrentViewModel == null) {
                return;
            }

            Scan origScan;
            lock (DLPDbContext.Instance.DbLock) {
                origScan = DLPDbContext.Instance.Scans.ToList().FirstOrDefault(s => s == ViewModel.CurrentViewModel.Scan);
            }
            bool valid = ValidateEditName(ViewModel.CurrentViewModel, origScan != null);
            if (valid && (scanVM.EditName.Trim() != ""))
            {
                ViewModel.CurrentViewModel.Name = ViewModel.CurrentViewModel.EditName;

                if (origScan != null) {
                    DLPScansModel.Instance.UpdateScan(ViewModel.CurrentViewModel.Scan);
                }
                else {
                    // Detach the callback here until we save the scan
                    DLPScansModel.Instance.OnScanAdded -= ViewModel.OnScanAdded;

                    DLPScansModel.Instance.AddOrUpdateScan(ViewModel.CurrentViewModel.Scan);

                    // Attach back the callback here after the scan was saved
                    DLPScansModel.Instance.OnScanAdded += ViewModel.OnScanAdded;
                }
            }
            else {
                if (origScan != null) {
                    ViewModel.CurrentViewModel.EditName = ViewModel.CurrentViewModel.Name;
                }
                else {
                    ViewModel.Scans.Remove(ViewModel.CurrentViewModel);
                    ViewModel.CurrentViewModel = null;
                }

                if (ViewModel.Scans.Count > 0) {
                    ViewModel.Selected = ViewModel.Scans[0];
                }

                // Queued with BeginInvoke so it runs after the focus change that raised this event
                // has finished.
                Dispatcher.BeginInvoke(new System.Action(() => textbox.Focus()));
            }
            scanVM.IsEdited = false;
        }

        /// <summary>
        /// Selecting all text on focus lets typing replace the whole name at once.
        /// </summary>
        private void EditItem_GotFocus(object sender, RoutedEventArgs e) {
            if (sender is System.Windows.Controls.TextBox) {
                (sender as System.Windows.Controls.TextBox).SelectAll();
            }
        }

        /// <summary>
        /// Opens the editor for the scan behind the clicked element without closing other editors.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e) {
            var scanVM = ((FrameworkElement)sender).DataContext as ScanViewModel;
            if (scanVM != null) {
                scanVM.IsEdited = true;
            }
        }
    }
}

/*
 * Keeps the panel in step with the scans view model's IsActiveScans flag. While scans are active,
 * it shows a 25-unit notification row and disables the network and applet boxes; otherwise it
 * collapses the row and re-enables them. The constructor applies the current state once and then
 * subscribes, so later changes arrive through the property-changed handler.
 */
#pragma warning disable 1591

using System;
using System.Windows;

namespace DLPConsoleWPF.Screens {
    
    
    /// <summary>
    /// NetworkPortsPanel
    /// </summary>
    public partial class NetworkPortsPanel : System.Windows.Controls.UserControl {
        
        /// <summary>
        /// NetworkPortsPanel
        /// </summary>
        public NetworkPortsPanel() {
            // Must run first so that MainPanel, NetworkBox and AppletBox exist before the show and
            // hide methods touch them.
            this.InitializeComponent();
            if (MasterPage.CurrentMasterPage != null) {
                var sp = MasterPage.CurrentMasterPage.ScansPanel.DataContext as 
                DLPConsoleWPF.ScansPanel.ScansPanelViewModel;
                // With no master page, or a DataContext of another type, nothing is subscribed and
                // the panel keeps its markup layout.
                if (sp != null) {
                    sp.PropertyChanged += sp_PropertyChanged;
                    if (sp.IsActiveScans) {
                        ShowActiveScanNotification();
                    }
                    else {
                        HideActiveScanNotification();
                    }
                }
            }
        }

        private void HideActiveScanNotification() {
            // Invoke runs the change synchronously on the UI thread, so the handler may be raised
            // from any thread.
            Dispatcher.Invoke(new Action(() => {
                                        // A height of 0 collapses the first row, which holds the
                                        // notification.
                                        MainPanel.
                                            RowDefinitions[0].Height =
                                            new GridLength(0);
                                        NetworkBox.IsEnabled = true;
                                        AppletBox.IsEnabled = true;
                                        }));
        }

        /// <summary>
        /// make notification to viewer about active scan
        /// </summary>
        private void ShowActiveScanNotification() {
            Dispatcher.Invoke(new Action(() => {
                                        MainPanel.
                                            RowDefinitions[0].Height =
                                            new GridLength(25);
                                        NetworkBox.IsEnabled = false;
                                        AppletBox.IsEnabled = false;
                                         }));
        }

        private void sp_PropertyChanged(object sender,
                                       System.ComponentModel.
                                           PropertyChangedEventArgs e) {
            // Notifications for any other property are ignored.
            if (e.PropertyName == "IsActiveScans") {
                // Reads the flag from the sender so the handler acts on the model that raised the
                // event.
                var sp = sender as
                         DLPConsoleWPF.ScansPanel.ScansPanelViewModel;
                if (sp != null) {
                    if (sp.IsActiveScans) {
                        ShowActiveScanNotification();
                    }
                    else {
                        HideActiveScanNotification();
                    }
                }
            }
        }
    }
}

#pragma warning restore 1591

#pragma warning disable 1591

using System;
using System.Windows;

namespace DLPConsoleWPF.Screens {
    
    
    /// <summary>
    /// NetworkPortsPanel
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
    public partial class NetworkPortsPanel : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        #line 6 "..\..\..\screens\advancedsettings\NetworkPortsPanel.xaml"
        internal DLPConsoleWPF.Screens.PortsSettingsModel portsSettings;
        
        #line default
        #line hidden
        
        
        #line 38 "..\..\..\screens\advancedsettings\NetworkPortsPanel.xaml"
        /// <summary>
        /// Row 0 of this grid holds the active-scan notice.
        /// </summary>
        internal System.Windows.Controls.Grid MainPanel;
        
        #line default
        #line hidden
        
        
        #line 57 "..\..\..\screens\advancedsettings\NetworkPortsPanel.xaml"
        internal System.Windows.Controls.TextBox AppletBox;
        
        #line default
        #line hidden
        
        
        #line 60 "..\..\..\screens\advancedsettings\NetworkPortsPanel.xaml"
        internal System.Windows.Controls.TextBox NetworkBox;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// NetworkPortsPanel
        /// </summary>
        public NetworkPortsPanel() {
            this.InitializeComponent();
            // Without a master page, or when the scans panel's data context is not a
            // ScansPanelViewModel, no handler is attached and the notice row keeps its height from
            // the markup.
            if (MasterPage.CurrentMasterPage != null) {
                var sp = MasterPage.CurrentMasterPage.ScansPanel.DataContext as 
                DLPConsoleWPF.ScansPanel.ScansPanelViewModel;
                if (sp != null) {
                    // The handler is attached before the initial state is applied, so a change
                    // raised after this point is still seen. Nothing here ever detaches it, so the
                    // view model keeps this panel alive for as long as it lives.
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
            // Row 0 is taken to be the notice row; height 0 hides it without removing it, so it
            // can be shown again later.
            Dispatcher.Invoke(new Action(() => {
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
            // Dispatcher.Invoke runs the body on the UI thread and blocks the caller until it
            // finishes, so a change raised from another thread can still set the row and lock the
            // fields.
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
            // Other properties of the view model raise this event too; only IsActiveScans affects
            // the notice and the field locks.
            if (e.PropertyName == "IsActiveScans") {
                var sp = sender as
                         DLPConsoleWPF.ScansPanel.ScansPanelViewModel;
                // The sender is rechecked because the handler may be attached to more than one
                // source.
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

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/StealthSEEK;component/screens/advancedsettings/networkportspanel." +
                    "xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\screens\advancedsettings\NetworkPortsPanel.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.portsSettings = ((DLPConsoleWPF.Screens.PortsSettingsModel)(target));
            return;
            case 2:
            this.MainPanel = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.AppletBox = ((System.Windows.Controls.TextBox)(target));
            return;
            case 4:
            this.NetworkBox = ((System.Windows.Controls.TextBox)(target));
            return;
            }
            // An unknown connection id marks the content as loaded so that InitializeComponent
            // will not load it again.
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591

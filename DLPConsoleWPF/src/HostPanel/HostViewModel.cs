/*
 * Wraps a Host as a node in the hosts tree, supplying its name, a status icon and the panel-wide
 * selection. Selection changes are forwarded as global commands, and the parent group is announced
 * before the host. Refreshing shares, and starting or stopping profiling, each ask for Yes/No
 * confirmation before acting on the host or the SharesProfiler singleton. The Can methods enable
 * profiling actions only when at least one share is in the matching state.
 */
using System.Linq;
using DLPConsoleWPF.Common;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.HostPanel
{
    public class HostViewModel: HostsPanelItemViewModel
    {
        /// <summary>
        /// Only the two constructors that take a host assign this field. Being readonly, the
        /// wrapped host cannot be swapped later.
        /// </summary>
        private readonly Host _host;
        
        public HostViewModel() 
        {
        }

        public HostViewModel(Host host, HostGroupViewModel parent = null)
        {
            _host = host;
            Parent = parent;
        }

        /// <summary>
        /// The new node shares the same Host instance and Parent; the host itself is not
        /// duplicated.
        /// </summary>
        public HostViewModel(HostViewModel hvm)
        {
            _host = hvm.Host;
            Parent = hvm.Parent;
        }

        /// <summary>
        /// Return collection of all selected items in TreeView
        /// </summary>
        public System.Collections.Generic.List<HostsPanelItemViewModel> SelectedItems
        {
            get 
            { 
                // The selection list belongs to the panel view model, reached through the parent
                // group. Without a group parent or panel, a fresh empty list is returned, so
                // callers can iterate it, but changes to that list affect nothing.
                HostGroupViewModel parent = Parent as HostGroupViewModel;
                if (parent != null && parent.HostPanelViewModel != null)
                    return parent.HostPanelViewModel.SelectedItems;

                return new System.Collections.Generic.List<HostsPanelItemViewModel>();
            }
        }

        protected override void OnSelectionChanged(bool selected)
        {
            var parent = Parent as HostGroupViewModel;
            // On selection, the containing group is announced before the host. Deselection sends
            // only the host notification.
            if (parent != null && selected)
                HostGroupViewModel.NotifyHostGroupSelected.Execute(parent.HostGroup, null);
            
            if (selected)
                Common.Commands.NotifyHostSelected.Execute(Host, null);
            else
                Common.Commands.NotifyHostDeselected.Execute(Host, null);
        }


        public Host Host
        {
            get
            {
                return _host;
            }
        }

        public override System.Windows.Media.ImageSource NodeIcon
        {
            get
            {
                // A new image is built on every read. Access denied is checked before offline, so
                // a host that is both denied and offline shows the denied icon.
                var bmp = new System.Windows.Media.Imaging.BitmapImage();
                bmp.BeginInit();
                if (Host.IsAccessDenied)
                {
                    bmp.UriSource = new System.Uri("/Resources/HostIcons/host_access_denied.png", System.UriKind.Relative);
                }
                else if (Host.IsHostOffline)
                {
                    bmp.UriSource = new System.Uri("/Resources/HostIcons/host_offline.png", System.UriKind.Relative);
                }
                else
                {
                    bmp.UriSource = new System.Uri("/Resources/HostIcons/host.png", System.UriKind.Relative);
                }
            
                bmp.EndInit();
                return bmp;
            }
        }

        public override string Name
        {
            get
            {
                return _host.Name;
            }

            set
            {
                // The name is written through to the Host model, and the change notification fires
                // only when the value actually differs.
                if (_host.Name != value)
                {
                    _host.Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        
        protected override void OnRefreshShares()
        {
            var window = new Dialogs.MessageDialog
            {
                Title = "Confirm",
                Prompt = string.Format("Are you sure you want to refresh all shares for the host {0}?", Host.Name),
                Kind = DLPConsoleWPF.Dialogs.MessageDialog.DialogKind.dkYesNo
            };
            window.ShowDialog();
            // A null DialogResult means the dialog closed without a choice. Both null and false
            // are treated as No.
            var result = window.DialogResult;

            if (result == null || !result.Value)
                return;

            _host.RefreshSharesForSelectedHost();
        }

        protected override void OnProfileShares()
        {
            var window = new Dialogs.MessageDialog
            {
                Title = "Confirm",
                Prompt = string.Format("Are you sure you want to start profiling of all shares for the host {0}?", 
                                       Host.Name),
                Kind = DLPConsoleWPF.Dialogs.MessageDialog.DialogKind.dkYesNo
            };
            window.ShowDialog();
            var result = window.DialogResult;

            if (result == null || !result.Value)
                return;


            // Only Idle shares are started, so shares already being profiled are left alone. For
            // example, with three shares where one is running, two are started.
            foreach(var share in Host.Shares)
            {
                if (share.ProfilingState == Share.ProfilingStates.Idle)
                    SharesProfiler.Instance.StartProfiling(share);
            }
        }

        protected override bool CanProfileShares()
        {
            // This mirrors the filter in OnProfileShares, so the action is enabled only when it
            // would start at least one share.
            var count = Host.Shares.Count(share => share.ProfilingState == Share.ProfilingStates.Idle);
            return count > 0;
        }

        protected override void OnStopProfileShares()
        {
            var window = new Dialogs.MessageDialog
            {
                Title = "Confirm",
                Prompt = string.Format("Are you sure you want to stop profiling of all shares for the host {0}?", Host.Name),
                Kind = DLPConsoleWPF.Dialogs.MessageDialog.DialogKind.dkYesNo
            };
            window.ShowDialog();
            var result = window.DialogResult;

            if (result == null || !result.Value)
                return;

            // Stopping is handed to the profiler for the whole host rather than share by share.
            SharesProfiler.Instance.StopProfiling(Host);
        }

        protected override bool CanStopProfileShares()
        {
            // Any share not in the Idle state counts as stoppable.
            var count = Host.Shares.Count(share => share.ProfilingState != Share.ProfilingStates.Idle);
            return count > 0;
        }

        protected override void OnCreateScanForHost()
        {
            // Unlike the other actions, no confirmation is shown here; the host is simply
            // forwarded to the shared command.
            Common.Commands.CreateScanForHost.Execute(Host, null);
        }

        
    }
}

/*
 * Main console window. At construction it syncs pattern definitions between update files and the
 * database, loads the network, patterns and scans models, builds the horizontal navigation menus
 * and selects the all-hosts group. Routed command handlers then drive the UI: choosing a host,
 * group or scan assigns CurrentContext, whose setter binds the menu and runs the selected item's
 * Action to switch Screens, and HelpLink loads the matching help page. Host and group removals
 * pass in-use and profiling checks and a yes/no dialog before DLPNetworkModel changes inside a
 * transaction. Window geometry round-trips through application settings, and a window hook starts
 * scans named on another instance's command line.
 */
using CommandLine;
using DLPConsoleWPF.Common;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Core.Scanning;
using DLPConsoleWPF.Dialogs;
using DLPConsoleWPF.HostPanel;
using HostViewModel = DLPConsoleWPF.HostPanel.HostViewModel;
using DLPConsoleWPF.ScansPanel;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Navigation;
using System.Windows.Shapes;

namespace DLPConsoleWPF {
    /// <summary>
    /// Interaction logic for MasterPage.xaml
    /// </summary>
    public partial class MasterPage : Window {
        #region Private
        /// <summary>
        /// Menu model bound to horizontalNavigation. Assign it only through CurrentContext, so the
        /// binding and the screen switch happen together.
        /// </summary>
        private HorizontalNavigationViewModel _currentContext = null;
        private HorizontalNavigationViewModel _configurationMenuModel = null;
        private HorizontalNavigationViewModel _hostMenuModel = null;
        private HorizontalNavigationViewModel _hostGroupMenuModel = null;
        private HorizontalNavigationViewModel _scanMenuModel = null;
        private HorizontalNavigationViewModel _hostInScanMenuModel = null;
        /// <summary>
        /// A new dialog is created each time EnterConfigurationMode runs; the previous instance is
        /// not reused.
        /// </summary>
        private Dialogs.GlobalSettings _globalSettingsDialog = null;
        /// <summary>
        /// Page name that HelpLink's setter turns into Help\&lt;name&gt;.rtf.
        /// </summary>
        private string _helpLink = "";
        private int currentScanIndex = 0;
        private int currentHistoryIndex = 0;
        /// <summary>
        /// Static handle to the window, set by the constructor so other code can reach the running
        /// MasterPage.
        /// </summary>
        private static MasterPage _currentMasterPage = null;
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Windows message ids that WndProc reacts to: window activation and inter-process data
        /// copy.
        /// </summary>
        private const int WM_ACTIVATE = 0x0006;
        private const int WM_COPYDATA = 0x004A;
        #endregion

        #region ExecuteCommandHandlers

        /// <summary>
        /// The parameter must be a non-empty List of panel items; any other parameter, or an empty
        /// list, does nothing.
        /// </summary>
        private void AddHostToGroup_Executed( object sender, ExecutedRoutedEventArgs e ) {
            var hostsPanelsItemsViewModels = e.Parameter as List<HostsPanelItemViewModel>;

            if( hostsPanelsItemsViewModels != null && hostsPanelsItemsViewModels.Count > 0 ) {
                // The Name of the last list entry is passed as the first AddOrUpdateHost argument
                // for every entry, including that entry itself.
                var name = hostsPanelsItemsViewModels[hostsPanelsItemsViewModels.Count - 1].Name;
                // All AddOrUpdateHost calls share one model transaction, which ends when the using
                // block disposes it.
                using( DLPNetworkModel.Instance.Transaction() ) {
                    foreach( var hostsPanelItemViewModel in hostsPanelsItemsViewModels ) {
                        DLPNetworkModel.Instance.AddOrUpdateHost( name, hostsPanelItemViewModel.Name );
                    }
                }
            }
        }

        private void AddHostToNewGroup_Executed( object sender, ExecutedRoutedEventArgs e ) {
            // Delegates to the flow that creates a group and adds the hosts currently selected in
            // hostsPanel to it.
            ShowAddHostToNewGroupDialog( null, null );
        }

        /// <summary>
        /// Builds the dialog but does not show it; the caller shows it and reads Input. The
        /// validator accepts a name only when no existing group has exactly that name (== is
        /// ordinal, so "Lab" and "lab" count as different). On a clash it shows an OK message and
        /// returns false.
        /// </summary>
        private InputDialog CreateNewGroupDialog() {
            var newGroupInputDialog = new InputDialog {
                Owner = this,
                Title = "Create new group",
                Prompt = "Enter Group Name",
                Validator = delegate( string groupName ) {
                    var hostGroup = DLPNetworkModel.Instance.HostGroups.FirstOrDefault( g => g.Name == groupName );
                    if( hostGroup == null ) {
                        return true;
                    }

                    var dialog = new MessageDialog {
                        Title = "Can't create group",
                        Prompt = "The group with such a name already exists",
                        Kind = MessageDialog.DialogKind.dkOK
                    };
                    dialog.ShowDialog();

                    return false;
                }
            };
            return newGroupInputDialog;
        }

        /// <summary>
        /// Creates a group under a name generated by the panel view model, without prompting.
        /// JustAddedGroup is set before AddGroup, so the name is already recorded when the model
        /// adds the group. The add menu popup is closed afterwards.
        /// </summary>
        private void CreateNewHostGroup( object sender, ExecutedRoutedEventArgs e ) {
            var name = hostsPanel.HostsPanelViewModel.GetAvailableHostGroupName();
            hostsPanel.HostsPanelViewModel.JustAddedGroup = name;
            DLPNetworkModel.Instance.AddGroup( name );
            HostsAddRemoveMenu.AddMenu.IsOpen = false; 
        }

        /// <summary>
        /// Renames a group through an InputDialog pre-filled with its current name. A parameter
        /// that is not a HostGroup is ignored.
        /// </summary>
        private void ShowRenameGroupDialog( object sender, ExecutedRoutedEventArgs e ) {
            var hostGroup = e.Parameter as HostGroup;
            if( hostGroup == null ) {
                return;
            }

            var newGroupInputDialog = new InputDialog {
                Owner = this,
                Title = "Rename group",
                Prompt = "Enter new group name",
                Input = hostGroup.Name,
                Validator = delegate( string groupName ) {
                    // Keeping the current name is accepted; otherwise the duplicate check below
                    // would find the group itself and reject it.
                    if( groupName == hostGroup.Name ) {
                        return true;
                    }

                    var hostGroupDialog = DLPNetworkModel.Instance.HostGroups.FirstOrDefault( g => g.Name == groupName );
                    if( hostGroupDialog == null ) {
                        return true;
                    }
                    var dialog = new MessageDialog {
                        Title = "Can't create group",
                        Prompt = "The group with such a name already exists",
                        Kind = MessageDialog.DialogKind.dkOK
                    };
                    dialog.ShowDialog();
                    return false;
                }
            };
            // The rename is applied only when the dialog returns true. Cancelling or closing the
            // dialog leaves the group untouched.
            newGroupInputDialog.ShowDialog();
            if( newGroupInputDialog.DialogResult.GetValueOrDefault() && newGroupInputDialog.DialogResult != null ) {
                hostGroup.Rename( newGroupInputDialog.Input );
            }
        }

        /// <summary>
        /// Public so other code can open this dialog directly; sender and e are not read.
        /// </summary>
        public void ShowAddHostToNewGroupDialog( object sender, ExecutedRoutedEventArgs e ) {
            var newGroupInputDialog = CreateNewGroupDialog();

            newGroupInputDialog.ShowDialog();

            if( newGroupInputDialog.DialogResult.GetValueOrDefault() && newGroupInputDialog.DialogResult != null ) {
                // AddGroup's return value identifies the new group for the host additions below.
                var groupId = DLPNetworkModel.Instance.AddGroup( newGroupInputDialog.Input );
                using( DLPNetworkModel.Instance.Transaction() ) {
                    // ToList copies the current selection, so the loop does not enumerate the live
                    // selection while the model changes.
                    foreach( var hostsPanelItemViewModel in hostsPanel.SelectedItems.ToList() ) {
                        DLPNetworkModel.Instance.AddOrUpdateHost( groupId, hostsPanelItemViewModel.Name );
                    }
                }
            }
        }

        /// <summary>
        /// Each discovery and import dialog is seeded with CurrentHostGroup and shown modally.
        /// CurrentHostGroup falls back to AllHostsGroup when no group was chosen.
        /// </summary>
        private void ShowDiscoverMicrosoftNetworksDialog( object sender, ExecutedRoutedEventArgs e ) {
            var discoveryDialog = new HostDiscoveryDialog {
                Owner = this,
                ViewModel = { HostGroup = CurrentHostGroup }
            };
            discoveryDialog.ShowDialog();
        }

        private void ShowSingleHostDialog( object sender, ExecutedRoutedEventArgs e ) {
            var singleHostDialog = new SingleHostDialog {
                Owner = this,
                ViewModel = { HostGroup = CurrentHostGroup }
            };
            singleHostDialog.ShowDialog();
        }

        private void ShowImportHostsFromIPRangeDialog( object sender, ExecutedRoutedEventArgs e ) {
            var importHostsFromIPRangeDialog = new ImportHostsFromIPRangeDialog {
                Owner = this,
                ViewModel = { HostGroup = CurrentHostGroup }
            };
            importHostsFromIPRangeDialog.ShowDialog();
        }

        private void ShowImportHostsFromADDialog( object sender, ExecutedRoutedEventArgs e ) {
            var importHostsFromADDialog = new ImportHostsFromADDialog {
                Owner = this,
                ViewModel = { HostGroup = CurrentHostGroup }
            };
            importHostsFromADDialog.ShowDialog();
        }

        private void ShowImportHostsFromFileDialog( object sender, ExecutedRoutedEventArgs e ) {
            var importHostsFromFileDialog = new ImportHostsFromFileDialog {
                Owner = this,
                ViewModel = { HostGroup = CurrentHostGroup }
            };
            importHostsFromFileDialog.ShowDialog();
        }

        /// <summary>
        /// Asks once for the whole list, then removes the hosts from the system rather than from
        /// one group. The group id argument is null here, while RemoveHostsFromGroup passes the
        /// parent group's id. A single host gets a prompt that names it, several hosts get a prompt
        /// with their count, and an empty list does nothing.
        /// </summary>
        private void RemoveHostsFromSystem( List<HostViewModel> hostsToRemove ) {
            if( hostsToRemove.Count > 0 ) {
                if( hostsToRemove.Count == 1 ) {
                    var deleteHostFromSystemDialog = new MessageDialog {
                        Owner = this,
                        Title = "Remove Host",
                        Prompt = string.Format(
                            "Do you really want to remove {0} from System?",
                            hostsToRemove.First().Name ),
                        Kind = MessageDialog.DialogKind.dkYesNo
                    };
                    deleteHostFromSystemDialog.ShowDialog();
                    if( deleteHostFromSystemDialog.DialogResult.GetValueOrDefault() &&
                        deleteHostFromSystemDialog.DialogResult != null ) {
                        // WaitCursor shows a busy cursor for the whole removal and its
                        // transaction.
                        using( new WaitCursor() ) {
                            using( DLPNetworkModel.Instance.Transaction() ) {
                                DLPNetworkModel.Instance.RemoveHost( null, hostsToRemove.First().Host );
                            }
                        }
                    }
                } else {
                    var deleteManyHostFromSystemDialog = new MessageDialog {
                        Owner = this,
                        Title = "Remove Host",
                        Prompt = string.Format(
                            "Do you really want to remove {0} Host(s)  from System?",
                            hostsToRemove.Count ),
                        Kind = MessageDialog.DialogKind.dkYesNo
                    };
                    deleteManyHostFromSystemDialog.ShowDialog();
                    if( deleteManyHostFromSystemDialog.DialogResult.GetValueOrDefault() &&
                        deleteManyHostFromSystemDialog.DialogResult != null ) {
                        // Every removal runs in one transaction, so a large batch is handled as a
                        // single model change.
                        using( new WaitCursor() ) {
                            using( DLPNetworkModel.Instance.Transaction() ) {
                                foreach( var hostsPanelItemViewModel in hostsToRemove ) {
                                    DLPNetworkModel.Instance.RemoveHost( null, hostsPanelItemViewModel.Host );
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Joins names with ", " after the prefix: for {"srv1","srv2"} the prompt reads "Host's in
        /// use: srv1, srv2". The separator is left out only after the element that Last returns,
        /// which is the last element the foreach yields.
        /// </summary>
        private void NotifyCantRemoveHosts( HashSet<string> hosts ) {
            var notRemovedHostNames = new StringBuilder( "Host's in use: " );
            foreach( var host in hosts ) {
                notRemovedHostNames.Append( host );
                if( hosts.Last() != host ) {
                    notRemovedHostNames.Append( ", " );
                }
            }

            var dialog = new MessageDialog {
                Owner = this,
                Title = "Can't remove hosts",
                Prompt = notRemovedHostNames.ToString(),
                Kind = MessageDialog.DialogKind.dkOK
            };
            dialog.ShowDialog();
        }

        /// <summary>
        /// Joins names the same way as NotifyCantRemoveHosts, but the prefix refers to hosts whose
        /// shares are still being profiled.
        /// </summary>
        private void NotifyHostProfiling( HashSet<string> hosts ) {
            var notRemovedHostNames = new StringBuilder( "Host's profiling: " );
            foreach( var host in hosts ) {
                notRemovedHostNames.Append( host );
                if( hosts.Last() != host ) {
                    notRemovedHostNames.Append( ", " );
                }
            }

            var dialog = new MessageDialog {
                Owner = this,
                Title = "Can't remove hosts",
                Prompt = notRemovedHostNames.ToString(),
                Kind = MessageDialog.DialogKind.dkOK
            };
            dialog.ShowDialog();
        }

        /// <summary>
        /// Entry point for removing hosts from the system. The parameter may be a List or an
        /// ObservableCollectionEx of panel items; an ObservableCollectionEx is copied into a list
        /// first. If any host items are present, only those are removed. Otherwise a single
        /// selected group contributes its child hosts, and any other mix does nothing.
        /// </summary>
        private void RemoveHostFromSystem( object sender, ExecutedRoutedEventArgs e ) {
            var hostsPanelItemsViewModels = e.Parameter as List<HostsPanelItemViewModel>;
            if( hostsPanelItemsViewModels == null && e.Parameter != null ) {
                hostsPanelItemsViewModels = new List<HostsPanelItemViewModel>();
                foreach( var hostsPanelItemViewModel in (e.Parameter as ObservableCollectionEx<HostsPanelItemViewModel>) ) {
                    hostsPanelItemsViewModels.Add( hostsPanelItemViewModel );
                }
            }

            if( hostsPanelItemsViewModels != null ) {
                var hostsToRemove =
                    hostsPanelItemsViewModels.OfType<HostViewModel>().ToList();

                if( hostsToRemove.Count != 0 ) {
                    // Each check shows its own message and returns true, so returning here simply
                    // stops without removing anything.
                    if( IsHostsInUse( hostsToRemove ) ) {
                        return;
                    }

                    // Scans are checked before profiling, so a host that is both scanned and
                    // profiled reports only the scan message.
                    if( IsHostsProfilingActive( hostsToRemove ) ) {
                        return;
                    }

                    RemoveHostsFromSystem( hostsToRemove );
                    return;
                }

                // Reached only when no host item was selected.
                var hostsGroupsIParentsToRemove =
                    hostsPanelItemsViewModels.OfType<HostGroupViewModel>().ToList();
                if( hostsGroupsIParentsToRemove.Count == 1 ) {
                    var hostsGroupParentViewModel = hostsGroupsIParentsToRemove.FirstOrDefault();
                    if( hostsGroupParentViewModel == null ) {
                        return;
                    }

                    hostsToRemove = hostsGroupParentViewModel.Children.OfType<HostViewModel>().ToList();
                    if( IsHostsInUse( hostsToRemove ) ) {
                        return;
                    }

                    if( IsHostsProfilingActive( hostsToRemove ) ) {
                        return;
                    }

                    RemoveHostsFromSystem( hostsToRemove );
                }
            }
        }

        /// <summary>
        /// The List overloads for view models and hosts reduce their input to host ids and share
        /// the Guid overload below.
        /// </summary>
        private bool IsHostsProfilingActive( List<HostViewModel> hostsToRemove ) {
            var ids = hostsToRemove.Select( x => x.Host.Id ).ToList();
            return IsHostsProfilingActive( ids );
        }

        private bool IsHostsProfilingActive( List<Host> list ) {
            var ids = list.Select( x => x.Id ).ToList();
            return IsHostsProfilingActive( ids );
        }

        /// <summary>
        /// Returns true when the profiler is running and any share of the given hosts is not Idle.
        /// While the profiler is stopped, share states are not consulted at all. Shares are copied
        /// under DbLock and searched outside it.
        /// </summary>
        private bool IsHostsProfilingActive( List<Guid> hostsIds ) {
            if( SharesProfiler.Instance.IsRunning ) {
                List<Share> shares;
                lock( DLPDbContext.Instance.DbLock ) {
                    shares = DLPDbContext.Instance.Shares.ToList();
                }

                if( shares.Any( x => x.ProfilingState != Share.ProfilingStates.Idle && hostsIds.Contains( x.HostId ) ) ) {
                    // The HashSet removes duplicates, so a host with two busy shares is listed
                    // once.
                    NotifyHostProfiling(
                        new HashSet<string>(
                            shares.Where( x => x.ProfilingState != Share.ProfilingStates.Idle && hostsIds.Contains( x.HostId ) )
                                  .Select( x => x.Host.Name ) ) );
                    return true;
                }
            }
            return false;
        }

        private bool IsHostsInUse( List<HostViewModel> hostsToRemove ) {
            var ids = hostsToRemove.Select( x => x.Host.Id ).ToList();
            return IsHostsInUse( ids );
        }

        private bool IsHostsInUse( List<Host> list ) {
            var ids = list.Select( x => x.Id ).ToList();
            return IsHostsInUse( ids );
        }

        /// <summary>
        /// A host counts as in use when any scan whose State is not Done has a target with its
        /// HostId. Scans are copied under DbLock and inspected afterwards.
        /// </summary>
        private bool IsHostsInUse( List<Guid> hostsIds ) {
            List<Scan> scans;
            lock( DLPDbContext.Instance.DbLock ) {
                scans = DLPDbContext.Instance.Scans.ToList();
            }

            if( scans.Any( x => x.State != Scan.States.Done ) ) {
                var activeScans = scans.Where( x => x.State != Scan.States.Done ).ToList();
                // Stops at the first active scan that targets any of the hosts. The message lists
                // only that scan's matching targets, named through each target's share host.
                // Example: hosts A and B, scan 1 running over A, scan 2 over B; only A is
                // reported, and the method returns true.
                foreach( var scan in activeScans ) {
                    var targets = scan.Targets;
                    if( targets.Any( x => hostsIds.Contains( x.HostId ) ) ) {
                        var target = scan.Targets;
                        NotifyCantRemoveHosts(
                            new HashSet<string>( target.Where( x => hostsIds.Contains( x.HostId ) )
                                                             .Select( x => x.Share.Host.Name ) ) );

                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes hosts from their group only. The first host's parent must be a
        /// HostGroupViewModel or nothing happens, and that group's name appears in the prompt.
        /// </summary>
        private void RemoveHostsFromGroup( List<HostViewModel> hostsToRemove ) {
            if( hostsToRemove.Count > 0 ) {
                var groupParent = hostsToRemove.First().Parent as HostGroupViewModel;
                if( groupParent == null ) {
                    return;
                }

                if( hostsToRemove.Count == 1 ) {
                    var result = AskForDeletingOneFromGroup( groupParent.Name, hostsToRemove.First().Name );
                    if( result.GetValueOrDefault() && result != null ) {
                        using( new WaitCursor() ) {
                            using( DLPNetworkModel.Instance.Transaction() ) {
                                DLPNetworkModel.Instance.RemoveHost( groupParent.HostGroup.Id,
                                                                     hostsToRemove.First().Host );
                            }
                        }
                    }
                } else {
                    var result = AskForDeletingManyFromGroup( groupParent.Name, hostsToRemove.Count );

                    if( result.GetValueOrDefault() && result != null ) {
                        using( new WaitCursor() ) {
                            using( DLPNetworkModel.Instance.Transaction() ) {
                                foreach( var hostsPanelItemViewModel in hostsToRemove ) {
                                    // When several hosts are removed, each host's own parent group
                                    // is looked up. Hosts without a group parent are skipped
                                    // instead of failing the batch.
                                    groupParent = hostsPanelItemViewModel.Parent as HostGroupViewModel;
                                    if( groupParent != null ) {
                                        DLPNetworkModel.Instance.RemoveHost( groupParent.HostGroup.Id,
                                                                             hostsPanelItemViewModel.Host );
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// As in RemoveHostFromSystem, selected hosts take priority and a lone selected group
        /// stands for all its child hosts. No in-use or profiling check runs, because the hosts
        /// stay in the system.
        /// </summary>
        private void RemoveHostFromGroup( object sender, ExecutedRoutedEventArgs e ) {
            var hostsPanelItemsViewModels = e.Parameter as List<HostsPanelItemViewModel>;
            if( hostsPanelItemsViewModels != null ) {
                var hosts =
                    hostsPanelItemsViewModels.OfType<HostViewModel>().ToList();
                if( hosts.Count != 0 ) {
                    RemoveHostsFromGroup( hosts );
                    return;
                }
                var hostsGroups =
                    hostsPanelItemsViewModels.OfType<HostGroupViewModel>().ToList();
                if( hostsGroups.Count == 1 ) {
                    var group = hostsGroups.FirstOrDefault();
                    if( group == null ) {
                        return;
                    }

                    hosts = group.Children.OfType<HostViewModel>().ToList();
                    RemoveHostsFromGroup( hosts );
                }
            }
        }

        /// <summary>
        /// Both Ask helpers show a modal yes/no dialog and return its DialogResult, which is null
        /// when the dialog is closed without a choice.
        /// </summary>
        private bool? AskForDeletingManyFromGroup( string group, int count ) {
            var removeFromGroupDialog = new MessageDialog();

            removeFromGroupDialog.Owner = this;
            removeFromGroupDialog.Title = "Remove Host";
            removeFromGroupDialog.Prompt = string.Format( "Do you really want to remove  {0} Hosts from Group {1}?",
                                                         count,
                                                         group );
            removeFromGroupDialog.Kind = MessageDialog.DialogKind.dkYesNo;

            removeFromGroupDialog.ShowDialog();
            return removeFromGroupDialog.DialogResult;
        }

        private bool? AskForDeletingOneFromGroup( string group, string hostName ) {
            var removeFromGroupDialog = new MessageDialog();

            removeFromGroupDialog.Owner = this;
            removeFromGroupDialog.Title = "Remove Host";
            removeFromGroupDialog.Prompt = string.Format( "Do you really want to remove Host \'{0}\' from Group {1}?",
                                                         hostName,
                                                         group );
            removeFromGroupDialog.Kind = MessageDialog.DialogKind.dkYesNo;

            removeFromGroupDialog.ShowDialog();
            return removeFromGroupDialog.DialogResult;
        }

        /// <summary>
        /// Removes only the group (false flag) and leaves its hosts in the system. The group comes
        /// from a HostGroupViewModel parameter when one is given, otherwise from CurrentHostGroup.
        /// </summary>
        private void RemoveGroup( object sender, ExecutedRoutedEventArgs e ) {
            var hostGroup = CurrentHostGroup;

            if( e.Parameter != null && e.Parameter is HostGroupViewModel ) {
                hostGroup = ( e.Parameter as HostGroupViewModel ).HostGroup;
            }
            var deleteGroupDialog = new MessageDialog {
                Owner = this,
                Title = "Remove Group",
                Prompt = string.Format( "Do you really want to remove Group '{0}'?",
                                        hostGroup.Name ),
                Kind = MessageDialog.DialogKind.dkYesNo
            };
            deleteGroupDialog.ShowDialog();
            if( deleteGroupDialog.DialogResult.GetValueOrDefault() &&
                deleteGroupDialog.DialogResult != null ) {
                DLPNetworkModel.Instance.RemoveGroup( hostGroup.Id, false );
            }
        }

        /// <summary>
        /// Removes the group together with its hosts (true flag). Every host is checked for active
        /// scans and profiling before the confirmation appears, and the dialog title shows how many
        /// hosts are affected.
        /// </summary>
        private void RemoveGroupFromSystem( object sender, ExecutedRoutedEventArgs e ) {
            var hostGroup = CurrentHostGroup;

            if( e.Parameter != null && e.Parameter is HostGroupViewModel ) {
                hostGroup = ( e.Parameter as HostGroupViewModel ).HostGroup;
            }
            if( IsHostsInUse( hostGroup.Hosts ) ) {
                return;
            }

            if( IsHostsProfilingActive( hostGroup.Hosts ) ) {
                return;
            }

            var deleteGroupFromSystemDialog = new MessageDialog {
                Owner = this,
                Title = string.Format( "Remove Group with {0} Hosts", hostGroup.Hosts.Count ),
                Prompt = string.Format( "Do you really want to remove Group \'{0}\' and remove all containing hosts from System?",
                                        hostGroup.Name ),
                Kind = MessageDialog.DialogKind.dkYesNo
            };
            deleteGroupFromSystemDialog.ShowDialog();
            if( deleteGroupFromSystemDialog.DialogResult.GetValueOrDefault() &&
                deleteGroupFromSystemDialog.DialogResult != null ) {
                DLPNetworkModel.Instance.RemoveGroup( hostGroup.Id, true );
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Setting a context binds it to horizontalNavigation, selects the first menu item if none
        /// is selected, refreshes the help text and runs the selected item's Action, which swaps
        /// Screens.SelectedItem. A context with nothing selected must therefore hold at least one
        /// menu item. Setting null only clears the binding.
        /// </summary>
        public HorizontalNavigationViewModel CurrentContext {
            get {
                return _currentContext;
            }
            set {
                _currentContext = value;

                horizontalNavigation.DataContext = _currentContext;

                if( _currentContext != null ) {
                    if( _currentContext.SelectedMenuItem == null ) {
                        _currentContext.SelectedMenuItem = _currentContext.MenuItems[ 0 ];
                    }

                    if( _currentContext.SelectedMenuItem != null ) {
                        _currentContext.DoUpdateHelpText();

                        // Items without an Action only change the selection.
                        if( _currentContext.SelectedMenuItem.Action != null ) {
                            _currentContext.SelectedMenuItem.Action();
                        }
                    }

                }
            }
        }

        /// <summary>
        /// The host and scan menus must exist before any context switch. The host-in-scan model has
        /// a single Settings page, used when a host is picked under a scan.
        /// </summary>
        private void InitializeMenuItems() {
            GenerateHostMenu();
            GenerateScanMenu();
            GenerateDefaultHostGroupMenu();

            _hostInScanMenuModel = new HorizontalNavigationViewModel( "Settings", new ObservableCollection<MenuItem>()
                {
                    new MenuItem(){ Index = 0, Text = "Settings", Action = () => 
                        Screens.SelectedItem = HostSettings },
                }, "Settings" );
        }

        /// <summary>
        /// The model is built only once. The null check keeps repeated calls from replacing it and
        /// losing its selection and CurrentLeftItem. Each item's Action points Screens at one host
        /// page.
        /// </summary>
        private void GenerateDefaultHostMenu() {
            if( _hostMenuModel == null ) {
                this._hostMenuModel = new HorizontalNavigationViewModel("Hosts",new ObservableCollection<MenuItem>()
                {
                    new MenuItem(){ Index = 0, Text = "Overview", Action = () => 
                        Screens.SelectedItem = HostSummary },
                    new MenuItem(){ Index = 1, Text = "Details", Action = () => 
                        Screens.SelectedItem = HostDetails },
                    new MenuItem(){ Index = 1, Text = "Profile", Action = () => 
                        Screens.SelectedItem = HostProfile },
                    new MenuItem(){ Index = 2, Text = "Settings", Action = () => 
                        Screens.SelectedItem = HostSettings }
                }, "Overview" );
            }

        }

        /// <summary>
        /// The group context offers the host grid as its list page, plus the settings page.
        /// </summary>
        private void GenerateDefaultHostGroupMenu() {
            if( _hostGroupMenuModel == null ) {
                this._hostGroupMenuModel = new HorizontalNavigationViewModel("Hosts",new ObservableCollection<MenuItem>()
                {
                    new MenuItem(){ Index = 1, Text = "List", Action = () => 
                        Screens.SelectedItem = this.HostGrid },
                    new MenuItem(){ Index = 2, Text = "Settings", Action = () => 
                        Screens.SelectedItem = HostSettings }
                }, "Overview" );
            }
        }

        /// <summary>
        /// Four scan pages; each Action points Screens at the matching scan view.
        /// </summary>
        private void GenerateDefaultScanMenu() {
            if( this._scanMenuModel == null ) {
                this._scanMenuModel = new HorizontalNavigationViewModel("Scans",new ObservableCollection<MenuItem>()
                                                                   {
                                                                       new MenuItem(){ Index = 0, Text = "Overview", 
                                                                           Action = delegate() { Screens.SelectedItem = ScanSummary;  }
                                                                       },
                                                                       new MenuItem(){ Index = 1, Text = "Details", 
                                                                           Action = delegate() { Screens.SelectedItem = ScanDetails; }
                                                                       },                   
                                                                       new MenuItem(){ Index = 1, Text = "Status", 
                                                                           Action = delegate() { Screens.SelectedItem = ScanStatus; }
                                                                       },    
                                                                       new MenuItem(){ Index = 2, Text = "Settings", 
                                                                           Action = delegate() { Screens.SelectedItem = ScanSettings; }
                                                                       }
                                                                   }, "Settings");
            }
        }

        /// <summary>
        /// The saved flag records that the configuration button was used, so its bubble is closed
        /// for good. EnterConfigurationMode shows a modal dialog, so the two follow-up bubbles are
        /// requested only after that dialog closes.
        /// </summary>
        private void ConfigurationButton_Clicked( object sender, RoutedEventArgs e ) {
            DLPConsoleWPF.Properties.Settings.Default.Bub_SystemSettingsActivated = true;
            DLPConsoleWPF.Properties.Settings.Default.Save();

            DLPBubblesEngine.Instance.CloseBubble( "ConfigButtonBubble" );

            DLPBubblesEngine.Instance.CloseAllBubbles();
            if( ConfigurationButton.Button.IsChecked == true ) {
                EnterConfigurationMode();
            } else {
                LeaveConfigurationMode();
            }

            DLPBubblesEngine.Instance.AskToOpenBubble( "HostPlusButtonBubble" );
            DLPBubblesEngine.Instance.AskToOpenBubble( "SearchBarBubble" );
        }

        private void LeaveConfigurationMode() {
        }

        /// <summary>
        /// Runs the modal global settings dialog and makes its database edits all-or-nothing.
        /// CriteriaHandlingMode stays pending while the dialog is open, becomes save on OK and
        /// rollback on cancel, and SaveChanges applies it. defaultScreen chooses the first page by
        /// a case-insensitive match against a menu ListBoxItem's content; with no match, the dialog
        /// keeps its own default page.
        /// </summary>
        private void EnterConfigurationMode( string defaultScreen = "" ) {
            DLPDbContext.ObjectContextAdapter.ObjectContext.ObjectStateManager.ObjectStateManagerChanged +=
                ObjectStateManager_ObjectStateManagerChanged;
            bool? result = null;
            // The button is also checked here for calls from Navigate that do not come from a
            // click. It is cleared again at the end.
            ConfigurationButton.Button.IsChecked = true;

            this._globalSettingsDialog = new DLPConsoleWPF.Dialogs.GlobalSettings();
            // Loading of the scan defaults starts before the dialog is shown.
            this._globalSettingsDialog.ScanDefaultsSettings.BeginLoad();
            this._globalSettingsDialog.Owner = this;

            var i = 0;
            foreach( var pageName in _globalSettingsDialog.Menu.Items ) {
                if( ( pageName as ListBoxItem ).Content.ToString().Equals( defaultScreen, StringComparison.CurrentCultureIgnoreCase ) ) {
                    this._globalSettingsDialog.PageToShow = i;
                    break;
                }
                i++;
            }

            // We want to give possiblity of changing all hosts default credentials
            // in Scanning defaults panel. We store these values as properties of 
            // all hosts group.
            var allHostsGroup = DLPNetworkModel.Instance.AllHostsGroup;
            if( allHostsGroup != null ) {
                // The password is kept encrypted in settings while the dialog edits it, and is
                // decrypted again when saved back on OK.
                Properties.Settings.Default.DefaultLogin    = allHostsGroup.Login;
                Properties.Settings.Default.DefaultPassword = DLPCrypter.Encrypt( allHostsGroup.Password );
            }
            DLPDbContext.Instance.CriteriaHandlingMode = DLPDbContext.CriteriaHandlingModes.chmPending;
            result                                     = _globalSettingsDialog.ShowDialog();
            if( result.GetValueOrDefault() && result != null ) {
                // Store the default login and password
                var host = DLPNetworkModel.Instance.AllHostsGroup;
                if( host != null ) {
                    host.IsDefaultScanCredentials = 0;
                    host.Login                    = Properties.Settings.Default.DefaultLogin;
                    host.Password                 = DLPCrypter.TryDecrypt( Properties.Settings.Default.DefaultPassword );
                }
                DLPDbContext.Instance.CriteriaHandlingMode = DLPDbContext.CriteriaHandlingModes.chmSave;
                // When the all-hosts group is on screen, selecting it again pushes the updated
                // group to the grid, the settings view and the menu.
                if( this.CurrentContext.CurrentType == ContextType.HostGroup && this.CurrentHostGroup == DLPNetworkModel.Instance.AllHostsGroup ) {
                    this.SetCurrentHostGroupManually( DLPNetworkModel.Instance.AllHostsGroup );
                }
            } else {
                DLPDbContext.Instance.CriteriaHandlingMode = DLPDbContext.CriteriaHandlingModes.chmRollback;
                // SaveChanges applies the rollback; the patterns are reloaded after it, so the model
                // drops any edits made in the cancelled dialog.
                lock( DLPDbContext.Instance.DbLock ) {
                    DLPDbContext.Instance.SaveChanges();
                }
                DLPPatternsModel.Instance.Reload();
            }

            // Saves in both outcomes, so the commit mode set above is applied here.
            lock( DLPDbContext.Instance.DbLock ) {
                DLPDbContext.Instance.SaveChanges();
            }

            // Pattern views are refreshed after the save, so they show either the committed
            // patterns or the reloaded ones.
            ScanSettings.PatternsView.ViewModel.UpdateCustomCriteria();
            ConfigurationButton.Button.IsChecked = false;
            ScanSettings.PatternsView.ViewModel.RefreshView();
        }

        private void ObjectStateManager_ObjectStateManagerChanged( object sender, CollectionChangeEventArgs e ) {
        }

        /// <summary>
        /// Makes sure the host menu exists. It then resets the first item only when that item is a
        /// HostOverviewMenuItem, giving it an empty ScansIncluded list and the Overview action.
        /// </summary>
        private void GenerateHostMenu() {
            if( this._hostMenuModel == null ) {
                GenerateDefaultHostMenu();
            }

            var ScansIncluded = new ObservableCollection<HostOverviewSubItem>();
            var overviewMenuItem = this._hostMenuModel.MenuItems[ 0 ] as HostOverviewMenuItem;
            if( overviewMenuItem != null ) {
                overviewMenuItem.Index         = 0;
                overviewMenuItem.Text          = "Overview";
                overviewMenuItem.ScansIncluded = ScansIncluded;
                overviewMenuItem.Action        = () => Screens.SelectedItem = HostSummary;
            }
        }

        /// <summary>
        /// Builds the scan menu only on first use. Later calls, such as the one from
        /// svm_OnTargetDone, leave the model unchanged.
        /// </summary>
        private void GenerateScanMenu() {
            if( this._scanMenuModel == null ) {
                GenerateDefaultScanMenu();
            }
        }

        /// <summary>
        /// Each Set...Context handler sets the model's CurrentType before assigning CurrentContext,
        /// so the type is in place when the setter refreshes help and runs the item's Action. The
        /// group version also marks hostsPanel as the last activated panel.
        /// </summary>
        private void SetHostGroupContext(object sender, ExecutedRoutedEventArgs e) {
            SetHostPanelSelected();
            this._hostGroupMenuModel.CurrentType = ContextType.HostGroup;
            CurrentContext = this._hostGroupMenuModel;
        }

        private void SetHostContext( object sender, ExecutedRoutedEventArgs e ) {
            this._hostMenuModel.CurrentType = ContextType.Host;
            CurrentContext = this._hostMenuModel;
        }

        private void SetScanContext( object sender, ExecutedRoutedEventArgs e ) {
            this._scanMenuModel.CurrentType = ContextType.Scan;
            CurrentContext = this._scanMenuModel;
        }

        private void SetConfigurationContext( object sender, ExecutedRoutedEventArgs e ) {
            this._configurationMenuModel.CurrentType = ContextType.Config;
            CurrentContext = this._configurationMenuModel;
        }

        private void SetHostInScansContext( object sender, ExecutedRoutedEventArgs e ) {
            this._hostInScanMenuModel.CurrentType = ContextType.Host;
            CurrentContext = this._hostInScanMenuModel;
        }

        /// <summary>
        /// Setting a name loads Help\&lt;name&gt;.rtf from the current directory into helpText. The
        /// document is replaced first, so a missing file leaves the panel empty instead of showing
        /// the previous page. Any load error is swallowed, so navigation continues.
        /// </summary>
        public string HelpLink {
            get { return this._helpLink; }
            set {
                this._helpLink = value;
                try {
                    // Flush previous help content
                    this.helpText.Document = new FlowDocument();

                    var filePath = System.IO.Path.Combine( Environment.CurrentDirectory, "Help", this._helpLink + ".rtf" );

                    if( System.IO.File.Exists( filePath ) ) {
                        var textRange = new TextRange( helpText.Document.ContentStart, helpText.Document.ContentEnd );

                        // The path was just checked with File.Exists, so Open normally
                        // finds the existing file, which is opened for reading only.
                        using( var fileStream = new System.IO.FileStream( filePath, FileMode.Open, FileAccess.Read ) ) {
                            textRange.Load( fileStream, DataFormats.Rtf );
                        }
                    }
                } catch {
                }
            }
        }

        public int CurrentScanIndex {
            get { return currentScanIndex; }
            set { currentScanIndex = value; }
        }

        public int CurrentHistoryIndex {
            get { return currentHistoryIndex; }
            set { currentHistoryIndex = value; }
        }

        // Using a DependencyProperty as the backing store for AllPatterns.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AllPatternsProperty =
            DependencyProperty.Register( "AllPatterns", typeof( ObservableCollection<ScanPattern> ), typeof( MasterPage ), null );

        public ObservableCollection<ScanPattern> AllPatterns {
            get { return ( ObservableCollection<ScanPattern> )GetValue( AllPatternsProperty ); }
            set { SetValue( AllPatternsProperty, value ); }
        }

        public static MasterPage CurrentMasterPage {
            get {
                return _currentMasterPage;
            }
            set {
                _currentMasterPage = value;
            }
        }

        /// <summary>
        /// Construction order matters. Pattern definitions are written to the database before
        /// DLPPatternsModel loads. The menus are built before SetCurrentHostGroupManually assigns
        /// CurrentContext, and the help switch below then reads that context.
        /// </summary>
        public MasterPage() {
            InitializeComponent();

            helpText.AddHandler( Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler( HandleRequestNavigate ) );

            var assemblyInfo = Assembly.GetExecutingAssembly().GetName();
            // The window title gets the executing assembly's version, plus a mode marker when that
            // program option is set.
            this.Title += " " + assemblyInfo.Version.ToString();
            if( ProgramOptions.Instance.NoWelroBex ) {
                this.Title += " 'no welrobex' mode";
            }

            CurrentMasterPage        = this;

            hideHelpLink.PreviewMouseDown += hideHelpLink_MouseDown;

            InitPatternDefinitions();

            DLPNetworkModel.Instance.Load();
            DLPPatternsModel.Instance.Load();
            DLPScansModel.Instance.Load();

            horizontalNavigation.DataContext = _currentContext;

            InitializeMenuItems();

            HostsAddRemoveMenu.MasterPageReference = this;

            SetCurrentHostGroupManually( DLPNetworkModel.Instance.AllHostsGroup );

            // The help page name is the context kind plus the selected item's text. For example,
            // the group context with the item "List" selected gives "HostGroup_List", which loads
            // Help\HostGroup_List.rtf.
            var newHelpLink = "";
            switch( this.CurrentContext.CurrentType ) {
                case ContextType.Host:
                    newHelpLink = "Host";
                    break;
                case ContextType.HostGroup:
                    newHelpLink = "HostGroup";
                    break;
                case ContextType.Scan:
                    newHelpLink = "Scan";
                    break;
                case ContextType.Config:
                    newHelpLink = "Config";
                    break;
                default:
                    newHelpLink = "DLP";
                    break;
            }
            if( this.CurrentContext.SelectedMenuItem != null ) {
                newHelpLink += "_" + this.CurrentContext.SelectedMenuItem.Text;
            }
            this.HelpLink = newHelpLink;

            // allows to work bubble engine with this window
            this.Activated += delegate( object sender, EventArgs e ) {
                DLPBubblesEngine.Instance.SetBubblesVisibility( Visibility.Visible );
            };

            this.Deactivated += delegate( object sender, EventArgs e ) {
                DLPBubblesEngine.Instance.SetBubblesVisibility( Visibility.Hidden );
            };

            this.StateChanged += 
                ( sender, e ) => {
                    if( this.WindowState == WindowState.Minimized ) {
                        DLPBubblesEngine.Instance.SetBubblesVisibility( Visibility.Hidden );
                    } else if( this.WindowState == System.Windows.WindowState.Normal || this.WindowState == System.Windows.WindowState.Maximized ) {
                        DLPBubblesEngine.Instance.SetBubblesVisibility( Visibility.Visible );
                    }
                };

            LocationChanged += delegate( object sender, System.EventArgs args ) {
                DLPBubblesEngine.Instance.UpdateBubblesLayout();
            };

            SizeChanged += delegate( object sender, System.Windows.SizeChangedEventArgs e ) {
                DLPBubblesEngine.Instance.UpdateBubblesLayout();
            };

            LayoutUpdated += delegate( object sender, System.EventArgs e ) {
                DLPBubblesEngine.Instance.UpdateBubblesLayout();
            };

            // The window does not take activation when it is first shown.
            ShowActivated = false;

            // Saved geometry is applied first, then clamped to the work area. A saved height of
            // 1200 on a 1040-high work area with MinHeight 600 gives 1040; a work area smaller
            // than MinHeight still yields MinHeight.
            LoadGeometry();
            if( System.Windows.SystemParameters.WorkArea.Height < this.Height ) {
                this.Height = Math.Max( this.MinHeight, System.Windows.SystemParameters.WorkArea.Height );
            }
            if( System.Windows.SystemParameters.WorkArea.Width < this.Width ) {
                this.Width = Math.Max( this.MinWidth, System.Windows.SystemParameters.WorkArea.Width );
            }

            // Because of clicking without real checkes clears statistics for unselected scan
            ScansPanel.OnGotFocus += OnScansPanelGotFocus;

            // Scans named on this instance's own command line are started once the rest of
            // construction is done.
            if( ProgramOptions.Instance.Scans != null ) {
                StartScans( ProgramOptions.Instance.Scans );
            }
        }

        public void OnScansPanelGotFocus() {
            hostsPanel.ClearSelection();
        }

        /// <summary>
        /// Starts, in silent mode, each named scan that exists and whose State is Done. Names that
        /// are not found, and scans in any other state, are skipped. The try wraps the whole loop,
        /// so an exception is logged and the remaining names are not tried.
        /// </summary>
        private static void StartScans( string[] scans ) {
            try {
                foreach( string scanName in scans ) {
                    var scan =
                        DLPDbContext.Instance.Scans.FirstOrDefault( s => s.Name == scanName );
                    if( scan != null && scan.State == Scan.States.Done ) {
                        logger.Info( "Startin scan {0}", scan.Name );
                        scan.Start( Scan.Modes.Silent );
                    }
                }
            } catch( Exception ex ) {
                logger.Error( "Error during starting scans: {0}", ex );
            }
        }

        /// <summary>
        /// Hyperlinks in the help RTF are passed to Process.Start with their URI, which hands them
        /// to the shell.
        /// </summary>
        private static void HandleRequestNavigate( object sender, RequestNavigateEventArgs args ) {
            Process.Start( args.Uri.ToString() );
        }

        /// <summary>
        /// Works in two passes. First, all non-composed patterns are dumped, sorted by name, to
        /// mypatterndefs.update in the current directory, nine lines each: "{id}", name, type or
        /// "type,validator", expression, children ids, then the case-insensitive, distinct and
        /// summaries-only flags as 1/0, and finally the match count. Then patterndefs.update, found
        /// in the first of three candidate folders, is read in the same layout, and each record is
        /// inserted or merged into Patterns as a system pattern.
        /// </summary>
        private void InitPatternDefinitions() {
            logger.Info( "Dumping MyCriteria to mypatterndefs.update file..." );

            try {
                var context = DLPDbContext.Instance;
                // The old dump is deleted and recreated, so no lines from an earlier run remain.
                if( File.Exists( "mypatterndefs.update" ) ) {
                    File.Delete( "mypatterndefs.update" );
                }
                using( var sw = File.CreateText( "mypatterndefs.update" ) ) {
                    var criteriaMy = context.Patterns.ToList();
                    criteriaMy.Sort( ( x, y ) => x.Name.CompareTo( y.Name ) );
                    foreach( var c in criteriaMy ) {
                        if( c.Type != ( int )ScanPattern.PatternTypes.ptComposed ) {
                            sw.WriteLine( "{" + c.Id + "}" );
                            sw.WriteLine( c.Name );
                            if( string.IsNullOrEmpty( c.Validator ) ) {
                                sw.WriteLine( c.Type );
                            } else {
                                sw.WriteLine( c.Type + "," + c.Validator );
                            }
                            sw.WriteLine( c.Expr );
                            sw.WriteLine( c.ChildrenIds );
                            sw.WriteLine( c.IsCaseInsensitive ? "1" : "0" );
                            sw.WriteLine( c.IsDistinct ? "1" : "0" );
                            sw.WriteLine( c.IsOnlyForUseInSummaries ? "1" : "0" );
                            sw.WriteLine( c.NumMatches );
                        }
                    }
                }
            } catch( Exception ex ) {
                // Dump errors are only logged, so startup continues to the import pass.
                logger.Error( "Error dumping MyCriteria: {0}", ex );
            }

            logger.Info( "Searching for patterndefs.update..." );

            var nameOfModulePath = "";
            // Candidate folders are relative to the current directory and are tried in order; the
            // first one that holds the file is used.
            foreach( var path in new[] { @".\", @"..\..\", @"..\..\..\DLPScanner\bin\Debug\" } ) {
                logger.Debug( string.Format( "Checking existence of patterndefs.update inside '{0}'", path ) );

                var checkPath = path + @"patterndefs.update";
                if( File.Exists( checkPath ) ) {
                    var info = new DirectoryInfo( path );
                    nameOfModulePath = info.FullName;
                    logger.Info( "patterndefs.update was found inside '{0}'", nameOfModulePath );
                    nameOfModulePath += @"patterndefs.update";
                    break;
                }
            }
            if( string.IsNullOrEmpty( nameOfModulePath ) ) {
                logger.Info( @"Couldn't find patterndefs.update, no update is needed..." );
                return;
            }

            string line;
            ;
            var db = DLPDbContext.Instance;
            Guid id;
            string name = null;
            var type = -1;
            string expr = null;
            string childrenIds = null;
            var isOnlyForUseInSummaries = false;
            var isCaseInsensitive = false;
            var isDistinct = false;
            var numMatches = 1;

            var file = File.OpenText( nameOfModulePath );
            try {
                while( ( line = file.ReadLine() ) != null ) {
                    // Each record starts with its id line, and new Guid accepts the braced form
                    // that the dump writes. A malformed id throws, and the finally below still
                    // closes the file.
                    id = new Guid( line );
                    if( ( line = file.ReadLine() ) != null ) {
                        name = line;
                        // Because the reads are nested, a record cut short at the end of the file
                        // is dropped without being applied.
                        if( ( line = file.ReadLine() ) != null ) {
                            type = -1;
                            // A type line of "12,abc" gives type 12 and validator "abc"; "12"
                            // alone gives a null validator. int.TryParse writes 0 on failure, so a
                            // non-numeric type becomes 0, not -1.
                            var options = line.Split( ',' );
                            if( options.Length > 0 ) {
                                var sType = options[ 0 ].Trim();
                                int.TryParse( sType, out type );
                            }
                            string validator = null;
                            if( options.Length > 1 ) {
                                validator = options[ 1 ].Trim();
                            }
                            if( ( line = file.ReadLine() ) != null ) {
                                expr = line;
                                if( ( line = file.ReadLine() ) != null ) {
                                    childrenIds = line;
                                    if( ( line = file.ReadLine() ) != null ) {
                                        isCaseInsensitive = line.Equals( "1" );
                                        if( ( line = file.ReadLine() ) != null ) {
                                            isDistinct = line.Equals( "1" );
                                            if( ( line = file.ReadLine() ) != null ) {
                                                isOnlyForUseInSummaries = line.Equals( "1" );
                                                if( ( line = file.ReadLine() ) != null ) {
                                                    // An empty count line keeps the default of 1. A
                                                    // non-numeric count becomes 0 through TryParse.
                                                    numMatches = 1;
                                                    if( !line.Equals( "" ) ) {
                                                        int.TryParse( line, out numMatches );
                                                    }
                                                    var pd = new PatternDefinition {
                                                                                       Id = id,
                                                                                       Name = name,
                                                                                       Type = type,
                                                                                       Expr = expr,
                                                                                       ChildrenIds = childrenIds,
                                                                                       IsOnlyForUseInSummaries =
                                                                                           isOnlyForUseInSummaries,
                                                                                       IsCaseInsensitive =
                                                                                           isCaseInsensitive,
                                                                                       IsDistinct = isDistinct,
                                                                                       NumMatches = numMatches,
                                                                                       IsSystem = true,
                                                                                       Validator = validator
                                                                                   };
                                                    // Find looks the pattern up by key. An existing row
                                                    // has its fields overwritten in place, so the
                                                    // tracked entity is updated; otherwise the new
                                                    // definition is added.
                                                    var pddb = db.Patterns.Find( id );
                                                    if( pddb != null ) {
                                                        pddb.Name = pd.Name;
                                                        pddb.Type = pd.Type;
                                                        pddb.Expr = pd.Expr;
                                                        pddb.ChildrenIds = pd.ChildrenIds;
                                                        pddb.NumMatches = pd.NumMatches;
                                                        pddb.IsCaseInsensitive = pd.IsCaseInsensitive;
                                                        pddb.IsDistinct = pd.IsDistinct;
                                                        pddb.IsOnlyForUseInSummaries = pd.IsOnlyForUseInSummaries;
                                                        pddb.IsSystem = pd.IsSystem;
                                                        pddb.Validator = pd.Validator;
                                                    } else {
                                                        db.Patterns.Add( pd );
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } finally {
                file.Close();
            }

            // A single SaveChanges commits every insert and update from the file together.
            db.SaveChanges();

            logger.Info( "patterndefs.update successfully aplied." );

        }

        /// <summary>
        /// Asks for confirmation only when scans are active: one active scan gives the singular
        /// prompt, and three give "There are 3 Active Scans...". Any answer other than Yes cancels
        /// the close. On exit, control tasks are stopped, pending database changes are saved under
        /// DbLock, the geometry is stored and the application shuts down with code 0.
        /// </summary>
        private void MasterWindow_Closing( object sender, CancelEventArgs e ) {
            SharesProfiler.Instance.StopProfiling();

            var activeScansCount = ScansPanel.ViewModel.GetActiveScansCount();
            if( activeScansCount > 0 ) {
                string prompt = null;
                if( activeScansCount == 1 ) {
                    prompt = "There is an Active Scan. Are you sure you want to exit?";
                } else {
                    prompt = string.Format( "There are {0} Active Scans. Are you sure you want to exit?", activeScansCount );
                }

                var exitDialog = new MessageDialog {
                    Kind = MessageDialog.DialogKind.dkYesNo,
                    Title = "Exit Confirmation",
                    Prompt = prompt
                };
                var result = exitDialog.ShowDialog();
                if( result != true ) {
                    e.Cancel = true;
                    return;
                }
            }

            // Runs only after the close is confirmed, so a cancelled exit leaves the scans'
            // control tasks running.
            ScanTaskManager.Instance.StopAllControlTasks();

            lock( DLPDbContext.Instance.DbLock ) {
                DLPDbContext.Instance.SaveChanges();
            }

            SaveGeometry();
            Application.Current.Shutdown( 0 );
        }

        /// <summary>
        /// When the window is maximized, RestoreBounds is saved instead of the current bounds. The
        /// next start then restores the normal-size rectangle and applies the maximized state from
        /// WindowState.
        /// </summary>
        private void SaveGeometry() {
            if( WindowState == System.Windows.WindowState.Maximized ) {
                Properties.Settings.Default.Top    = RestoreBounds.Top;
                Properties.Settings.Default.Left   = RestoreBounds.Left;
                Properties.Settings.Default.Height = RestoreBounds.Height;
                Properties.Settings.Default.Width  = RestoreBounds.Width;
            } else {
                Properties.Settings.Default.Left   = Left;
                Properties.Settings.Default.Top    = Top;
                Properties.Settings.Default.Width  = this.Width;
                Properties.Settings.Default.Height = this.Height;
            }
            // WindowState is stored as its integer value, and LoadGeometry casts it back.
            Properties.Settings.Default.WindowState = ( int )WindowState;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Width and height that both truncate to 0 mean the settings were never saved, so the
        /// default placement is kept. A Manual startup location is needed for Left and Top to take
        /// effect.
        /// </summary>
        private void LoadGeometry() {
            var savedState = ( WindowState )Properties.Settings.Default.WindowState;
            var left       = Properties.Settings.Default.Left;
            var top        = Properties.Settings.Default.Top;
            var width      = Properties.Settings.Default.Width;
            var height     = Properties.Settings.Default.Height;

            // Nothing was stored yet
            if( ( int )width == 0 && ( int )height == 0 ) {
                return;
            }

            WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            Left        = left;
            Top         = top;
            this.Width  = width;
            this.Height = height;

            // Maximized and minimized states are restored once the window is loaded
            if( savedState == System.Windows.WindowState.Maximized || savedState == System.Windows.WindowState.Minimized ) {
                return;
            }
            WindowState = savedState;
        }

        /// <summary>
        /// The hook can only be added once the HWND exists, which is why it is installed here.
        /// </summary>
        protected override void OnSourceInitialized( EventArgs e ) {
            base.OnSourceInitialized( e );

            var source = PresentationSource.FromVisual( this ) as HwndSource;
            logger.Info( "Source initialized: hwnd = {0}", source.Handle );
            source.AddHook( WndProc );
        }

        /// <summary>
        /// WM_ACTIVATE switches bubble visibility with window activation. WM_COPYDATA is handled
        /// only for the process main window: lParam points to a COPYDATASTRUCT whose data is read
        /// as a null-terminated UTF-16 string, split into arguments and parsed as options. The hook
        /// always returns zero and leaves handled false, so WPF still processes every message.
        /// </summary>
        private IntPtr WndProc( IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled ) {
            if( msg == WM_ACTIVATE ) {
                // A nonzero wParam means the window was activated. Zero means it was deactivated,
                // and the bubbles are then collapsed rather than hidden.
                if( wParam.ToInt64() > 0 ) {
                    DLPBubblesEngine.Instance.SetBubblesVisibility( Visibility.Visible );
                } else {
                    DLPBubblesEngine.Instance.SetBubblesVisibility( Visibility.Collapsed );
                }
            } else if( msg == WM_COPYDATA && hwnd == Process.GetCurrentProcess().MainWindowHandle ) {
                // Another instance passes its command line here
                logger.Debug( "Got WM_COPYDATA" );
                // The structure is copied out of the message data, which is only valid while this
                // message is being processed.
                var copyData = ( CommandArguments.CopyDataStruct )Marshal.PtrToStructure( lParam, typeof( CommandArguments.CopyDataStruct ) );
                if( copyData.lpData != IntPtr.Zero ) {
                    var commandLine = Marshal.PtrToStringUni( copyData.lpData );
                    if( commandLine != null ) {
                        // Arguments arrive one per line, and empty entries are dropped: "a\nb\n"
                        // gives ["a","b"].
                        var args = commandLine.Split( new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries );
                        logger.Info( "Got command line args: {0}", string.Join( " ", args ) );
                        ProcessCommandLineArguments( args );
                    }
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Parses another instance's arguments into a fresh ProgramOptions and leaves
        /// ProgramOptions.Instance untouched. A parse failure is logged, and Scans is still read
        /// afterwards.
        /// </summary>
        private void ProcessCommandLineArguments( string[] args ) {
            var options = new ProgramOptions();
            try {
                ICommandLineParser parser = new CommandLineParser();
                if( !parser.ParseArguments( args, options ) ) {
                    throw new Exception( string.Format( "Incorrect options: {0}", string.Join( " ", args ) ) );
                }
            } catch {
                logger.Error( "Can't parse arguments from another instance: {0}", args == null ? "" : string.Join( " ", args ) );
            }

            if( options.Scans != null ) {
                StartScans( options.Scans );
            }
        }

        /// <summary>
        /// Closes the splash unless it was disabled, then registers and starts the bubbles. It then
        /// applies a saved maximized or minimized state that LoadGeometry deferred; otherwise it
        /// activates the window.
        /// </summary>
        private void MasterWindow_Loaded( object sender, RoutedEventArgs e ) {
            if( !ProgramOptions.Instance.NoSplash ) {
                Splash.Global.CloseSplash();
            }

            DLPBubblesEngine.Instance.RegisterBubble( HelpIconBubble, this );
            DLPBubblesEngine.Instance.RegisterBubble( ConfigButtonBubble, this );
            DLPBubblesEngine.Instance.RegisterBubble( SearchBarBubble, this );
            DLPBubblesEngine.Instance.Start();

            var savedState = ( WindowState )Properties.Settings.Default.WindowState;
            if( savedState == System.Windows.WindowState.Maximized || savedState == System.Windows.WindowState.Minimized ) {
                WindowState = savedState;
            } else {
                SystemWindows.GlobalActivate( this );
            }

            logger.Debug( "MasterWindow_Loaded: HWND = {0}", Process.GetCurrentProcess().MainWindowHandle );
        }

        public Scan CurrentScan {
            get { return (Scan)GetValue(CurrentScanProperty); }
            set { SetValue(CurrentScanProperty, value); }
        }

        public ScanHistory CurrentScanHistory {
            get { return (ScanHistory)GetValue(CurrentScanHistoryProperty); }
            set { SetValue(CurrentScanHistoryProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CurrentScanHistory.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CurrentScanHistoryProperty =
            DependencyProperty.Register( "CurrentScanHistory", typeof( ScanHistory ), typeof( MasterPage ), new UIPropertyMetadata( null ) );

        // Using a DependencyProperty as the backing store for CurrentScan.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CurrentScanProperty =
            DependencyProperty.Register( "CurrentScan", typeof( Scan ), typeof( MasterPage ),
                                         new UIPropertyMetadata( CurrentScanChanged ) );

        private static void CurrentScanChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {

        }

        /// <summary>
        /// These two helpers record which side panel was used last. They always set both flags as a
        /// pair.
        /// </summary>
        private void SetHostPanelSelected() {
            this.hostsPanel.IsLastActivated = true;
            ScansPanel.IsLastActivated = false;
        }

        private void SetScanPanelSelected() {
            this.hostsPanel.IsLastActivated = false;
            ScansPanel.IsLastActivated = true;
        }

        /// <summary>
        /// The parameter may be a Scan, a Host picked within a scan, or null for no selection. The
        /// previous scan's OnTargetDone handler is detached first, so only the current scan
        /// refreshes the menu when a target finishes.
        /// </summary>
        private void SetCurrentScan( object sender, ExecutedRoutedEventArgs e ) {
            using( new WaitCursor( Cursors.AppStarting ) ) {
                if( CurrentScan != null ) {
                    CurrentScan.OnTargetDone -= this.svm_OnTargetDone;
                }
                SetScanPanelSelected();
                var selected = e.Parameter as Scan;
                if( selected != null ) {
                    _scanMenuModel.CurrentLeftItem = selected;
                    CurrentScan = selected;
                    CurrentScan.OnTargetDone += this.svm_OnTargetDone;
                    GenerateScanMenu();
                    SetScanContext( null, null );
                }
                // A host picked under a scan opens its settings in the single-page host-in-scan
                // context.
                var selectedHost = e.Parameter as Host;
                if( selectedHost != null ) {
                    _hostInScanMenuModel.CurrentLeftItem = selectedHost;
                    HostSettings.CurrentHost           = selectedHost;
                    SetHostInScansContext( null, null );
                }

                // Null clears the current scan but still shows the scan context.
                if( e.Parameter == null ) {
                    _scanMenuModel.CurrentLeftItem = null;
                    CurrentScan = null;
                    GenerateScanMenu();
                    SetScanContext( null, null );
                }
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the menu refresh on the window's thread, whichever thread raised
        /// the event, and blocks that thread until the refresh finishes.
        /// </summary>
        private void svm_OnTargetDone( ScanTarget target, string dbPath ) {
            this.Dispatcher.Invoke( new Action(
                                        () => {
                                            GenerateScanMenu();
                                        } ) );
        }

        public Host CurrentHost {
            get { return (Host)GetValue(CurrentHostProperty); }
            set { SetValue(CurrentHostProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CurrentHost.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CurrentHostProperty =
            DependencyProperty.Register("CurrentHost", typeof(Host), typeof(MasterPage), new UIPropertyMetadata(null));

        /// <summary>
        /// A parameter that is not a Host sets CurrentHost to null. The menu's CurrentLeftItem then
        /// keeps its previous host, while HostSettings receives null.
        /// </summary>
        private void SetCurrentHost( object sender, ExecutedRoutedEventArgs e ) {
            using( new WaitCursor( Cursors.AppStarting ) ) {
                SetHostPanelSelected();
                CurrentHost = e.Parameter as Host;
                if( CurrentHost != null ) {
                    _hostMenuModel.CurrentLeftItem = CurrentHost;
                }
                GenerateHostMenu();

                SetHostContext( null, null );
                HostSettings.CurrentHost = CurrentHost;
            }
        }

        private HostGroup _hostGroup;
        /// <summary>
        /// Returns the explicitly chosen group, or the all-hosts group when none was chosen, so it
        /// is non-null whenever AllHostsGroup exists.
        /// </summary>
        private HostGroup CurrentHostGroup {
            get { return _hostGroup ?? DLPNetworkModel.Instance.AllHostsGroup; }
        }

        private void SetCurrentHostGroup( object sender, ExecutedRoutedEventArgs e ) {
            SetCurrentHostGroupManually( e.Parameter );
        }

        /// <summary>
        /// Accepts a single HostGroup, or a non-empty sequence of groups from which the first is
        /// taken. Any other parameter keeps the previous group. The host group context is shown in
        /// every case.
        /// </summary>
        private void SetCurrentHostGroupManually( object parameter ) {
            var hostGroups = parameter as HostGroup;
            if( hostGroups != null ) {
                _hostGroup = hostGroups;
                HostGrid.allHostsGrid.ViewModel.CurrentGroup = _hostGroup;
                HostSettings.CurrentGroup = _hostGroup;
                _hostGroupMenuModel.CurrentLeftItem = _hostGroup;
            }

            var hostGroupsEnumerable = parameter as IEnumerable<HostGroup>;
            if( hostGroupsEnumerable != null && hostGroupsEnumerable.Count() > 0 ) {
                _hostGroup = hostGroupsEnumerable.First();
                HostSettings.CurrentGroup = _hostGroup;
                _hostGroupMenuModel.CurrentLeftItem = _hostGroup;
            }

            SetHostGroupContext( null, null );
        }

        /// <summary>
        /// Switching the context first shows the default scan page. The "Details" item is then
        /// selected by case-insensitive text and given the parameter. If no item is named Details,
        /// SelectedMenuItem becomes null.
        /// </summary>
        private void DoShowDetailsFromScanSummary( object sender, ExecutedRoutedEventArgs e ) {
            CurrentContext = _scanMenuModel;
            CurrentContext.SelectedMenuItem = CurrentContext.MenuItems.FirstOrDefault( m => m.Text.Equals( "Details", StringComparison.CurrentCultureIgnoreCase ) );
            ScanDetails.DetailsToShow = e.Parameter;
        }

        /// <summary>
        /// Does the same as the scan variant, but for host details.
        /// </summary>
        private void DoShowDetailsFromHostSummary( object sender, ExecutedRoutedEventArgs e ) {
            CurrentContext = _hostMenuModel;
            CurrentContext.SelectedMenuItem = CurrentContext.MenuItems.FirstOrDefault( m => m.Text.Equals( "Details", StringComparison.CurrentCultureIgnoreCase ) );
            HostDetails.DetailsToShow = e.Parameter;
        }

        /// <summary>
        /// Accepts three formats. "Host:&lt;name&gt;[:&lt;page&gt;]" selects a host by
        /// case-insensitive name and, optionally, a page by exact text; "Host:srv1:Settings" splits
        /// into Host, srv1 and Settings. "Configuration=&gt;X" opens the settings dialog on page X.
        /// Any other text selects the current context's item with that exact text. Unknown hosts or
        /// pages are ignored.
        /// </summary>
        private void Navigate( object sender, ExecutedRoutedEventArgs e ) {
            if( e.Parameter == null )
                return;
            var data = e.Parameter as string;
            if( data == null )
                return;

            if( data.StartsWith( "Host:" ) ) {
                var hostPath = data.Split( new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries );

                if( hostPath.Length > 1 ) {
                    var hostName = hostPath[ 1 ];
                    var host = DLPNetworkModel.Instance.AllHostsGroup.Hosts.FirstOrDefault(c => hostName.Equals(c.Name, StringComparison.CurrentCultureIgnoreCase));

                    if( host != null ) {
                        // The host command runs first, so the page lookup below searches whichever
                        // context that command leaves in CurrentContext.
                        Commands.NotifyHostSelected.Execute( host, this );
                        if( hostPath.Length > 2 ) {
                            var page = hostPath[ 2 ];
                            var item = CurrentContext.MenuItems.FirstOrDefault(m => m.Text == page);
                            if( item != null ) {
                                CurrentContext.SelectedMenuItem = item;
                            }
                        }

                        // The hosts panel highlights the host within the current group.
                        if( CurrentHostGroup != null ) {
                            hostsPanel.SelectHostInGroup( host, CurrentHostGroup );
                        } else {
                            hostsPanel.SelectHost( host );
                        }
                    }
                }
            } else {
                var path = data.Split( new string[] { "=>" }, StringSplitOptions.RemoveEmptyEntries );
                var menuType = path[ 0 ];
                var page = path.Length > 1 ? path[ 1 ] : null;

                switch( menuType ) {
                    case "Configuration":
                        ConfigurationButton.Button.IsChecked = true;
                        EnterConfigurationMode( page );
                        break;

                    default:
                        var item = CurrentContext.MenuItems.FirstOrDefault(m => m.Text ==  menuType );
                        if( item != null ) {
                            CurrentContext.SelectedMenuItem = item;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Hiding the help is saved in settings, so the choice survives a restart; the status bar
        /// handler below shows it again.
        /// </summary>
        private void hideHelpLink_MouseDown( object sender, MouseButtonEventArgs e ) {
            LayoutHelp.Visibility = System.Windows.Visibility.Collapsed;
            DLPConsoleWPF.Properties.Settings.Default.IsHelpVisible = false;
            DLPConsoleWPF.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Reopening the help also records that the help bubble was used and closes it.
        /// </summary>
        private void StatusBarItem_MouseLeftButtonDown( object sender, MouseButtonEventArgs e ) {
            LayoutHelp.Visibility = System.Windows.Visibility.Visible;
            DLPConsoleWPF.Properties.Settings.Default.IsHelpVisible = true;
            DLPConsoleWPF.Properties.Settings.Default.Bub_HelpActivated = true;
            DLPConsoleWPF.Properties.Settings.Default.Save();

            DLPBubblesEngine.Instance.CloseBubble( "HelpIconBubble" );
        }

        /// <summary>
        /// Enter in the search bar hands the typed text to the search view model.
        /// </summary>
        private void OnSearchBarKeyDown( object sender, KeyEventArgs e ) {
            if( e.Key == Key.Return || e.Key == Key.Return ) {
                this.ViewModel.SearchBarViewModel.ProcessInputText();
            }
        }

        private void SelectHost( object sender, ExecutedRoutedEventArgs e ) {
            var host = e.Parameter as Host;
            if( host == null ) {
                return;
            }

            hostsPanel.SelectHost( host );
        }

        /// <summary>
        /// Non-string parameters are ignored, and the help page stays as it is.
        /// </summary>
        private void CmdUpdateHelpText( object sender, ExecutedRoutedEventArgs e ) {
            if( e != null && e.Parameter != null && e.Parameter is string ) {
                HelpLink = (string)e.Parameter;
            }
        }

        /// <summary>
        /// Switches the group item to inline editing instead of opening the rename dialog.
        /// </summary>
        private void RenameHostGroup_Executed( object sender, ExecutedRoutedEventArgs e ) {
            var hostsGroupViewModel = e.Parameter as HostGroupViewModel;
            if( hostsGroupViewModel != null ) {
                hostsGroupViewModel.IsEditing = true;
            }
        }

        /// <summary>
        /// Creates a selected scan named after the host, targeting only that host, with every
        /// pattern selected, then stores it in DLPScansModel. The panel's OnScanAdded handler is
        /// detached around AddOrUpdateScan and attached again afterwards, so it is not invoked for
        /// a scan that NewScan already returned as a panel item.
        /// </summary>
        private void CreateScanForHost( object sender, ExecutedRoutedEventArgs e ) {
            var host = e.Parameter as Host;
            if( host == null ) {
                return;
            }
            var newScan = ScansPanel.ViewModel.NewScan( host.Name );
            newScan.IsSelected = true;
            newScan.Scan.ScanTargetDefinitions = new List<ScanTargetDefinition>()
                                                 {
                                                     new HostScanTargetDefinition() { Value = host.Name }
                                                 };
            // Targets are rebuilt from the new definition before the target and pattern views
            // refresh.
            newScan.Scan.RepopulateScanTargets();
            ScanSettings.TargetsView.ViewModel.Refresh();
            ScanSettings.PatternsView.ViewModel.SelectAllCommand.Execute( null );

            DLPScansModel.Instance.OnScanAdded -= ScansPanel.ViewModel.OnScanAdded;
            DLPScansModel.Instance.AddOrUpdateScan( newScan.Scan );
            DLPScansModel.Instance.OnScanAdded += ScansPanel.ViewModel.OnScanAdded;
        }
        #endregion

    }
}

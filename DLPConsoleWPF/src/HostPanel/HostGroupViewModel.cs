/*
 * A view model for one host group node in the hosts panel tree. It reads and writes the name
 * through the wrapped HostGroup and raises property change notices when the group renames itself
 * or when the network model reports any host update. Selection changes are broadcast through two
 * static routed commands that carry the HostGroup. Renaming is driven by the IsEditing setter,
 * which raises start and finish events. After a confirmation, the share commands walk every host
 * and share in the group and hand the work to the SharesProfiler singleton.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using DLPConsoleWPF.Core;
using DLPConsoleWPF.Dialogs;

namespace DLPConsoleWPF.HostPanel
{
    /// <summary>
    /// A tree node for one host group. It confirms share refresh, profiling start and profiling
    /// stop with a Yes/No dialog before acting.
    /// </summary>
    public class HostGroupViewModel : HostsPanelItemViewModel
    { 
        /// <summary>
        /// Both commands are executed with the HostGroup as the parameter and a null target, which
        /// WPF resolves to the element with keyboard focus.
        /// </summary>
        public static RoutedCommand NotifyHostGroupSelected = new RoutedCommand("NotifyHostGroupSelected", typeof(HostGroupViewModel));
        public static RoutedCommand NotifyHostGroupDeselected = new RoutedCommand("NotifyHostGroupDeselected", typeof(HostGroupViewModel));

        public const string ERR_EXIST = "Host group with such a name alredy exists.";
        public const string ERR_EMPTY = "Host group name can't be empty.";

        private string _validationErrorText;
        private bool _isNameValidationError;
        /// <summary>
        /// RenamingStarts fires when IsEditing becomes true. RenamingFinished fires when it becomes
        /// false and carries the pending cancel flag.
        /// </summary>
        public delegate void RenamingStartsHandler(HostGroupViewModel model);
        public delegate void RenamingFinishedHandler(HostGroupViewModel model, bool isCancel);
        public event RenamingStartsHandler RenamingStarts;
        public event RenamingFinishedHandler RenamingFinished;

        private bool _isRenameCancel;

        /// <summary>
        /// Are we currently renaming host group
        /// </summary>
        private bool isEditing;

        private readonly HostGroup _hostGroup;
        /// <summary>
        /// Each pairs a HostStates value with a label. The labels match the "Offline" and "Access
        /// Denied" texts the scanner produces from share status.
        /// </summary>
        private readonly HostStatusViewModel _offline = new HostStatusViewModel(HostStates.Offline, "Offline");
        private readonly HostStatusViewModel _accessDenied = new HostStatusViewModel(HostStates.AccessDenied, "Access Denied");

        #region ctor

        /// <summary>
        /// No name is cached here. Name reads HostGroup on every get, so a rename on the model side
        /// shows up on the next notice.
        /// </summary>
        public HostGroupViewModel(HostGroup hostGroup, HostsPanelViewModel hostsPanelViewModel)
        {
            _hostGroup = hostGroup;
            HostPanelViewModel = hostsPanelViewModel;
            // Subscribes to the singleton model without ever unsubscribing, so the model keeps
            // this view model alive while the model exists.
            DLPNetworkModel.Instance.OnHostUpdated += Instance_OnHostUpdated;
            // The group's rename event is relayed as both Name and DisplayName, because
            // DisplayName is built from Name.
            hostGroup.OnGroupNameChanged += () =>
                                                {
                                                    NotifyPropertyChanged("Name");
                                                    NotifyPropertyChanged("DisplayName");
                                                };
        }

        #endregion ctor

        public HostsPanelViewModel HostPanelViewModel { get; set; }

        /// <summary>
        /// Joins the name with the child count. A group "Servers" with 3 children shows "Servers
        /// (3)". A missing child list shows "(0)".
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (Children == null) return string.Format("{0} ({1})", Name, 0);
                return string.Format("{0} ({1})", Name, Children.Count);
            }
        }

        /// <summary>
        /// Proxy for child servers list.
        /// </summary>
        public ObservableCollectionEx<HostsPanelItemViewModel> ActiveChildren
        {
            get
            {
                if (_children == null) _children = new ObservableCollectionEx<HostsPanelItemViewModel>() { };
                // Returns a new copy on each get. Bindings see a snapshot, and adding to the
                // result does not change children.
                return new ObservableCollectionEx<HostsPanelItemViewModel>(_children);
            }
            set
            {
                // Assigning the same reference or null skips the swap, so the existing children
                // keep their Parent.
                if (_children != value && value != null)
                {
                    _children = value;
                    // Every new child is re-parented to this group before the notices go out, so
                    // handlers already see the link.
                    foreach (var child in _children) child.Parent = this;
                    NotifyPropertyChanged("Children");
                    NotifyPropertyChanged("Offline");
                    NotifyPropertyChanged("AccessDenied");
                    NotifyPropertyChanged("ActiveChildren");
                    NotifyPropertyChanged("Name");
                    NotifyPropertyChanged("DisplayName");
                }
                // Raised even when the value is unchanged or null; an empty name tells WPF that
                // all properties changed.
                NotifyPropertyChanged("");
            }
        }

        /// <summary>
        /// Group nodes always accept child items.
        /// </summary>
        public override bool CanHaveItems
        {
            get { return true; }
        }

        public string ValidationErrorText
        {
            get { return _validationErrorText; }
            set
            {
                _validationErrorText = value;
                NotifyPropertyChanged("ValidationErrorText");
            }
        }

        public bool IsNameValidationError
        {
            get { return _isNameValidationError; }
            set
            {
                _isNameValidationError = value;
                NotifyPropertyChanged("IsNameValidationError");
            }
        }


        /// <summary>
        /// Every host update in the model refreshes this group, whether or not the host belongs to
        /// it.
        /// </summary>
        void Instance_OnHostUpdated(Host host)
        {
            NotifyFullUpdate();
        }

        public bool IsRenameCancel
        {
            get { return _isRenameCancel; }
            set { _isRenameCancel = value; }
        }

        public bool IsEditing
        {
            get
            {
                return isEditing;
            }
            // Setting this to false raises RenamingFinished with the pending cancel flag, then
            // clears the flag, so set IsRenameCancel before ending the edit.
            set
            {
                // The field is stored and announced before either event runs, so handlers read the
                // new IsEditing value.
                isEditing = value;
                NotifyPropertyChanged("IsEditing");
                if (value)
                {
                    if (RenamingStarts != null)
                        RenamingStarts(this);
                }
                else
                {
                    if (RenamingFinished != null)
                        RenamingFinished(this, _isRenameCancel);
                    // The flag is reset after the event, so the next edit ends as not cancelled
                    // unless IsRenameCancel is set again.
                    _isRenameCancel = false;
                }
            }
        }

        public HostGroup HostGroup
        {
            get { return _hostGroup; }
        }

        public override string Name
        {
            get
            {
                return HostGroup.Name;
            }

            set
            {
                // An unchanged name is not written to the model and raises no notices.
                if (HostGroup.Name != value)
                {
                    HostGroup.Name = value;
                    NotifyPropertyChanged("Name");
                    NotifyPropertyChanged("DisplayName");
                }
            }
        }

        /// <summary>
        /// The base class calls this on select and deselect. Each state has its own command, so
        /// listeners can tell the two apart.
        /// </summary>
        protected override void OnSelectionChanged(bool selected)
        {
            if (selected)
            {
                NotifyHostGroupSelected.Execute(HostGroup, null);
            }
            else 
            {
                NotifyHostGroupDeselected.Execute(HostGroup, null);
            }
        }

        /// <summary>
        /// Re-announces the name, the count text, the two status entries and the child snapshot.
        /// Children itself is not raised here.
        /// </summary>
        public void NotifyFullUpdate()
        {
            NotifyPropertyChanged("Name");
            NotifyPropertyChanged("DisplayName");
            NotifyPropertyChanged("Offline");
            NotifyPropertyChanged("AccessDenied");
            NotifyPropertyChanged("ActiveChildren");
        }

        #region share profiling methods

        protected override void OnRefreshShares()
        {
            // The prompt quotes the group name, so HostGroup is read before the null check below.
            var messageDialog = new MessageDialog
                                    {
                                        Title = "Confirm",
                                        Prompt = string.Format("Are you sure you want to refresh all shares in the '{0}'?", HostGroup.Name),
                                        Kind = MessageDialog.DialogKind.dkYesNo,
                                    };

            messageDialog.ShowDialog();

            bool? dialogResult = messageDialog.DialogResult;
            // Only an explicit Yes continues; No or closing the dialog leaves DialogResult false
            // or null.
            if (!(dialogResult != null && dialogResult.Value))
            {
                return; // do nothing
            }

            if (HostGroup == null)
            {
                return;
            }
               
            // Refreshing is left to the model group. This view model only asks for confirmation.
            HostGroup.RefreshSharesForSelectedGroup();

        }

        protected override void OnProfileShares()
        {
            MessageDialog messageDialog = new MessageDialog
            {
                Title = "Confirm",
                Prompt = string.Format("Are you sure you want to start profiling of all shares in the '{0}'?", HostGroup.Name),
                Kind = MessageDialog.DialogKind.dkYesNo,
            };

            messageDialog.ShowDialog();

            bool? dialogResult = messageDialog.DialogResult;
            if (!(dialogResult != null && dialogResult.Value))
            {
                return; // do nothing
            }          

            // Walks every share of every host in the group. A host with no shares adds nothing.
            foreach (Host host in HostGroup.Hosts)
            {
                foreach (Share share in host.Shares)
                {
                    // Only shares with state None are started, so shares already profiling are not
                    // restarted. This matches what CanProfileShares counts.
                    if (share.ProfilingState == Share.ProfilingStates.Idle)
                    {
                        // Each Idle share is started on its own through the profiler singleton.
                        SharesProfiler.Instance.StartProfiling(share);
                    }
                }
            }
        }

        /// <summary>
        /// Counts the Idle shares in the group, the same set OnProfileShares would start. Any count
        /// above zero enables the command, so a group with no hosts or no shares returns false.
        /// </summary>
        protected override bool CanProfileShares()
        {
            int iterationCount = 0;
            foreach (Host host in HostGroup.Hosts)
            {
                foreach (Share share in host.Shares)
                {
                    if (share.ProfilingState == Share.ProfilingStates.Idle)
                    {
                        iterationCount++;
                    }
                }
            }

            return iterationCount > 0;
        }


        protected override void OnStopProfileShares()
        {
            MessageDialog messageDialog = new MessageDialog
            {
                Title = "Confirm",
                Prompt = string.Format("Are you sure you want to stop profiling of all shares in the '{0}'?", HostGroup.Name),
                Kind = MessageDialog.DialogKind.dkYesNo,
            };

            messageDialog.ShowDialog();

            bool? dialogResult = messageDialog.DialogResult;
            if (!(dialogResult != null && dialogResult.Value))
            {
                return; // do nothing
            }          

            // Reference comparison: only the model's own all-hosts group stops everything at once.
            // Other groups stop host by host.
            if (HostGroup == DLPNetworkModel.Instance.AllHostsGroup)
            {
                // stop all
                SharesProfiler.Instance.StopProfiling();
            } 
            else
            {
                // A regular group is stopped one host at a time through the per-host overload,
                // leaving hosts outside the group running.
                foreach (Host host in HostGroup.Hosts)
                {
                    SharesProfiler.Instance.StopProfiling(host);
                }
            }
        }

        /// <summary>
        /// True when at least one share has any state other than None.
        /// </summary>
        protected override bool CanStopProfileShares()
        {
            // Mirrors CanProfileShares with the test inverted. Any share not Idle counts, so the
            // two commands can both be enabled when a group has a mix of states.
            int iterationCount = 0;
            foreach (Host host in HostGroup.Hosts)
            {

                foreach (Share share in host.Shares)
                {
                    if (share.ProfilingState != Share.ProfilingStates.Idle)
                    {
                        iterationCount++;
                    }
                }
            }

            return iterationCount > 0;
        }

        #endregion
    }
}

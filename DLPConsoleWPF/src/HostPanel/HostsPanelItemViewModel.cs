/*
 * Base class for nodes of the hosts panel tree, holding state and commands shared by group and
 * host nodes. Children is created on first access. Offline and AccessDenied are rebuilt on every
 * read as filtered snapshots of the HostViewModel entries among those children. Each instance
 * subscribes to host state changes in its constructor and re-raises Offline or AccessDenied so
 * that bindings read those snapshots again. The four share and scan commands are created lazily
 * and forward to virtual hooks, which do nothing here unless a subclass overrides them; selection
 * changes go to the abstract OnSelectionChanged.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.HostPanel
{
    public abstract class HostsPanelItemViewModel : INotifyPropertyChanged
    {
        // The root collection is managed by base classes. We use hierarchy 
        // to expose offline and access denied hosts. This colleciton has view
        // model objects that implement Children property but not the Offline or 
        // AccessDenied. 
        // 
        protected ObservableCollectionEx<HostsPanelItemViewModel> _children;

        bool _selected;

        /// <summary>
        /// Each command is built on the first read of its property and then reused, so bindings
        /// always receive the same instance.
        /// </summary>
        RelayCommand _refreshSharesCommand;
        RelayCommand _profileSharesCommand;
        RelayCommand _stopProfileSharesCommand;
        RelayCommand _createScanForHostCommand;

        #region Commands

        // Commands for managing host group
        //
        public static readonly RoutedCommand CreateNewGroup = new RoutedCommand("CreateNewGroup", typeof(UcHostsAddRemoveMenu));
        /// <summary>
        /// These routed commands carry no handlers of their own, so they act only where a command
        /// binding in the visual tree handles them.
        /// </summary>
        public static readonly RoutedCommand DiscoverMicrosoftNetworks = new RoutedCommand("DiscoverMicrosoftNetworks", typeof(UcHostsAddRemoveMenu));

        #endregion


        public HostsPanelItemViewModel() 
        {
            // o is the old state and n the new one, and nothing is raised when they match. Both
            // leaving and entering a state are signalled: a host moving from Offline to
            // AccessDenied raises "Offline" then "AccessDenied", and one going from AccessDenied
            // to any other state raises only "AccessDenied". The event fires for any host, not
            // only for this node's children.
            DLPNetworkModel.Instance.OnHostStateChanged += (o, n) =>
                                                               {
                                                                   if (o != n)
                                                                   {
                                                                       if (o == HostStates.Offline)
                                                                       {
                                                                           NotifyPropertyChanged("Offline");
                                                                       }
                                                                       else if (o == HostStates.AccessDenied)
                                                                       {
                                                                           NotifyPropertyChanged("AccessDenied");
                                                                       }

                                                                       if (n == HostStates.Offline)
                                                                       {
                                                                           NotifyPropertyChanged("Offline");
                                                                       }
                                                                       else if (n == HostStates.AccessDenied)
                                                                       {
                                                                           NotifyPropertyChanged("AccessDenied");
                                                                       }
                                                                   }
                                                               };
        }

        /// <summary>
        /// Parent node can be a group than contains child nodes or host. 
        /// </summary>
        public HostsPanelItemViewModel Parent { get; set; }

        /// <summary>
        /// Defaults to false; node types that hold items override it.
        /// </summary>
        public virtual bool CanHaveItems
        {
            get { return false; }
        }

        /// <summary>
        /// Child collection of hosts or host groups.
        /// </summary>
        public ObservableCollectionEx<HostsPanelItemViewModel> Children
        {
            // Created on first read. Until then _children stays null, which Offline and
            // AccessDenied treat as having no hosts.
            get { return _children ?? (_children = new ObservableCollectionEx<HostsPanelItemViewModel>()); }
        }

        /// <summary>
        /// List of offline hosts includes all offline hosts as opposed to just those for
        /// one parent.
        /// </summary>
        public ObservableCollectionEx<HostViewModel> Offline
        {
            get
            {
                if (_children == null)
                {
                    // this object doesn't have children or siblings.
                    return new ObservableCollectionEx<HostViewModel>();
                }

                // Only direct children that are HostViewModel are checked; group nodes and hosts
                // nested deeper are left out.
                var childHosts = from child
                                     in _children.OfType<HostViewModel>() 
                                 where child.Host.IsHostOffline
                                 select child;

                // A new collection is returned on every read, so it does not follow later changes.
                // The view sees updates only when "Offline" is raised and this getter runs again.
                return new ObservableCollectionEx<HostViewModel>(childHosts);
            }
        }

        /// <summary>
        /// List of access denied hosts that are not offline.
        /// </summary>
        public ObservableCollectionEx<HostViewModel> AccessDenied
        {
            get
            {
                if (_children == null)
                {
                    // this object doesn't have children or siblings.
                    return new ObservableCollectionEx<HostViewModel>();
                }

                // A host that is both offline and access denied is kept out of this list, so it
                // appears only under Offline.
                var childHosts = from child
                                     in _children.OfType<HostViewModel>()
                                 where !child.Host.IsHostOffline && child.Host.IsAccessDenied
                                 select child;

                return new ObservableCollectionEx<HostViewModel>(childHosts);
            }
        }

        public virtual ImageSource NodeIcon { get; set; }

        public virtual string Name { get; set; }

        public bool IsSelected
        {
            get { return _selected; }
            // The setter does not compare with the old value, so assigning the same value still
            // calls OnSelectionChanged and raises the event. The hook runs before bindings are
            // notified.
            set
            {
                _selected = value;
                OnSelectionChanged(_selected);
                NotifyPropertyChanged("IsSelected"); // on property changed
            }
        }

        protected abstract void OnSelectionChanged(bool selected);

        public RelayCommand RefreshSharesCommand
        {
            get
            {
                if (_refreshSharesCommand == null)
                {
                    // Both execution and the can-execute check go through virtual methods, so
                    // subclass overrides take effect without replacing the command.
                    _refreshSharesCommand = new RelayCommand(param => OnRefreshShares(), 
                                                             param => CanRefreshShares());
                }

                return _refreshSharesCommand;
            }
        }

        /// <summary>
        /// Does nothing unless overridden, while CanRefreshShares defaults to true, so on nodes
        /// without an override the command is enabled but has no effect.
        /// </summary>
        protected virtual void OnRefreshShares()
        {
        }

        protected virtual bool CanRefreshShares()
        {
            return true;
        }

        public RelayCommand ProfileSharesCommand
        {
            get
            {
                if (_profileSharesCommand == null)
                {
                    _profileSharesCommand = new RelayCommand(param => OnProfileShares(),
                                                             param => CanProfileShares());
                }

                return _profileSharesCommand;
            }
        }

        protected virtual void OnProfileShares()
        {
        }
 
        protected virtual bool CanProfileShares()
        {
            return true;
        }

        public RelayCommand StopProfileSharesCommand
        {
            get
            {
                if (_stopProfileSharesCommand == null)
                {
                    _stopProfileSharesCommand = new RelayCommand(param => OnStopProfileShares(),
                             param => CanStopProfileShares());
                }

                return _stopProfileSharesCommand;
            }
        }

        protected virtual void OnStopProfileShares()
        {
        }
 
        protected virtual bool CanStopProfileShares()
        {
            return true;
        }

        public RelayCommand CreateScanForHostCommand
        {
            get
            {
                if (_createScanForHostCommand == null)
                {
                    // Unlike the other three commands, this one gets only an execute delegate, so
                    // it has no can-execute hook to override.
                    _createScanForHostCommand = new RelayCommand(param => OnCreateScanForHost());
                }

                return _createScanForHostCommand;
            }
        }

        protected virtual void OnCreateScanForHost()
        {
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; the constructor's state-change
        /// handler calls it with the names "Offline" and "AccessDenied".
        /// </summary>
        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion
    }
}

/*
 * Wraps one Scan for the scans list and turns its events into property-change notifications and
 * button visibilities for the view. Scan state changes pass through ScanStateChanged into UIState,
 * whose setter refreshes the play, pause, rescan and stop visibilities and fires the static
 * ActiveScansChanged event that all instances share. Target errors are written into the shared
 * DLPNetworkModel host state, and host state changes come back as refreshes of the Offline and
 * AccessDeny lists. EditName is a separate copy of the name, seeded from the Scan and resynced
 * whenever Name is set. IsEdited can switch on only for a finished scan, and it reports entering
 * and leaving edit mode through two callbacks.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Screens;

namespace DLPConsoleWPF.ScansPanel
{
    public class ScanViewModel : INotifyPropertyChanged
    {
        private readonly Scan _scan;
        private string _editName;
        private bool isSelected;
        private bool _isEdited;
        private string _validationMessage;

        /// <summary>
        /// Takes no arguments, so listeners have to query the view models themselves.
        /// </summary>
        public delegate void ActiveScansChangedHandler();
        public delegate void OnEnterEditModeHandler(ScanViewModel model);
        public delegate void OnLeaveEditModeHandler(ScanViewModel model);

        /// <summary>
        /// Optional callbacks invoked from the IsEdited setter. When they are null, nobody is told.
        /// </summary>
        public OnEnterEditModeHandler OnEnterEditMode { get; set; }
        public OnLeaveEditModeHandler OnLeaveEditMode { get; set; }

        public ScanViewModel(Scan scan)
        {
            _scan = scan;
            _scan.ScanStateChanged += ScanStateChanged;
            // The list shows the scan's targets (Scan.Targets), replaced when they are repopulated.
            _scan.OnTargetsChanged += () => NotifyPropertyChanged("Scan");
            EditName = _scan.Name;
            // Listens to host changes for every host on the singleton network model, not only this
            // scan's hosts. For a real change it refreshes both the list matching the old state
            // and the list matching the new one. For example, Offline to AccessDenied raises
            // Offline and then AccessDeny, so a target moves from one list to the other.
            DLPNetworkModel.Instance.OnHostStateChanged += (HostStates o, HostStates n) => 
                {
                     if (o != n)
                     {
                         if (o == HostStates.Offline)
                         {                            
                             NotifyPropertyChanged("Offline");
                         }
                         else if (o == HostStates.AccessDenied)
                         {
                             NotifyPropertyChanged("AccessDeny");
                         }
                         if (n == HostStates.Offline)
                         {
                             NotifyPropertyChanged("Offline");                             
                         }
                         else if (n == HostStates.AccessDenied)
                         {
                             NotifyPropertyChanged("AccessDeny");
                         }
                     }
                };
            // Writes a target's error back into the shared host state, where offline wins over
            // access denied. A HostOffline error marks the host offline unless it already is. An
            // AccessDenied error is recorded only if the host is neither denied nor offline. A
            // target with no progress, share or host is ignored.
            _scan.ScanTargetStateChanged += (ScanTarget t) =>
            {
                if (t != null && t.Progress != null && t.Share != null && t.Share.Host != null)
                {
                    if (t.Progress.Error == DLPCommon.Errors.HostOffline)
                    {
                        if (t.Share.Host.IsHostOffline == false)
                        {
                            DLPNetworkModel.Instance.UpdateHostState(t.Share.Host, HostStates.Offline);
                        }
                    }
                    else if (t.Progress.Error == DLPCommon.Errors.AccessDenied)
                    {
                        if (t.Share.Host.IsAccessDenied == false && t.Share.Host.IsHostOffline == false)
                        {
                            DLPNetworkModel.Instance.UpdateHostState(t.Share.Host, HostStates.AccessDenied);
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Starts true, and turns false only while the scan is initializing or stopping.
        /// </summary>
        private bool _isNotIntermidiate = true;

        /// <summary>
        /// Maps scan states onto UI states: Done to Idle, InProgress to Running and Paused to
        /// Paused. Initializing and Stopping also show as Running but clear IsNotIntermidiate.
        /// Every other state sets the flag back to true and leaves UIState as it was. For example,
        /// Stopping then Done gives Running with the flag false, then Idle with the flag true.
        /// </summary>
        private void ScanStateChanged(Scan.States state)
        {
            NotifyPropertyChanged("IsActive");
            NotifyPropertyChanged("UIState");
            if (state == Scan.States.Done)
            {
                UIState = ScanUIState.Idle;
            }
            else if (state == Scan.States.InProgress)
            {
                UIState = ScanUIState.Running;
            }
            else if (state == Scan.States.Paused)
            {
                UIState = ScanUIState.Paused;
            }

            if (state == Scan.States.Initializing ||
                state == Scan.States.Stopping)
            {
                IsNotIntermidiate = false;
                UIState = ScanUIState.Running;
            }
            else
            {
                IsNotIntermidiate = true;
            }
        }

        public Scan Scan
        {
            get
            {
                return _scan;
            }
        }

        public string EditName
        {
            get
            {
                return _editName;
            }
            set
            {
                if (_editName != value)
                {
                    _editName = value;
                    NotifyPropertyChanged("EditName");
                }
            }
        }

        public string Name
        {
            get
            {
                return Scan.Name;
            }
            set
            {
                // Writes through to the Scan and resyncs the edit copy through the field, so only
                // Name is raised, not EditName.
                if (!Scan.Name.Equals(value))
                {
                    Scan.Name = value;
                    _editName = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }       

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // There is no equality check, so every assignment raises IsSelected, even when the
                // value is unchanged.
                isSelected = value;
                NotifyPropertyChanged("IsSelected");                
            }
        }
        
        public bool IsEdited
        {
            get
            {
                return _isEdited;
            }
            set
            {
                if (_isEdited != value)
                {
                    // Turning editing on is silently refused unless the scan is Done: the value
                    // stays false and nothing is raised. Turning it off is always allowed.
                    if (value == true && _scan.State != Scan.States.Done)
                    {
                        return;
                    }
                    // The field is set before the callbacks run, so they already see the new
                    // value.
                    _isEdited = value;
                    if (_isEdited)
                    {                        
                        if (OnEnterEditMode != null)
                        {
                            OnEnterEditMode(this);
                        }
                    }
                    else
                    {
                        if (OnLeaveEditMode != null)
                        {
                            OnLeaveEditMode(this);
                        }
                    }
                    NotifyPropertyChanged("IsEdited");
                    // The popup depends on IsEdited, so it is refreshed here as well as when the
                    // message changes.
                    NotifyPropertyChanged("ValidationPopupOpened");
                }
            }
        }

        public bool ValidationPopupOpened
        {
            get
            {
                // True only when editing is on and a message exists. An empty string counts as no
                // message.
                return (string.IsNullOrEmpty(_validationMessage) == false)
                    && IsEdited == true;
            }
        }

        public string ValidationMessage
        {
            get
            {
                return _validationMessage;
            }
            set
            {
                if (_validationMessage != value)
                {
                    _validationMessage = value;
                    NotifyPropertyChanged("ValidationMessage");
                    NotifyPropertyChanged("ValidationPopupOpened");
                }
            }
        }

        /// <summary>
        /// Static, so any instance's UIState change reaches every subscriber. Subscribers stay
        /// referenced until they remove themselves.
        /// </summary>
        static public event ActiveScansChangedHandler ActiveScansChanged;

        private ScanUIState _uiState;
        public ScanUIState UIState
        {
            get
            {
                return _uiState;
            }
            set
            {
                // There is no equality check, so every assignment fires ActiveScansChanged and all
                // the dependent notifications, even for a repeated value.
                _uiState = value;
                if (ActiveScansChanged != null)
                {
                    ActiveScansChanged();
                }
                NotifyPropertyChanged("UIState");
                NotifyPropertyChanged("PlayVisibility");
                NotifyPropertyChanged("PauseVisibility");
                NotifyPropertyChanged("RescanVisibility");
                NotifyPropertyChanged("StopVisibility");
                NotifyPropertyChanged("IsNotIntermidiate");
            }
        }

        public bool IsNotIntermidiate
        {
            get
            {
                return _isNotIntermidiate;
            }
            set
            {
                _isNotIntermidiate = value;
                NotifyPropertyChanged("IsNotIntermidiate");
            }
        }

        /// <summary>
        /// Idle shows Play and Rescan, Running shows Pause and Stop, and Paused shows Play and
        /// Stop.
        /// </summary>
        public System.Windows.Visibility PlayVisibility
        {
            get
            {
                if (_uiState == ScanUIState.Idle ||
                    _uiState == ScanUIState.Paused)
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Collapsed;
                }
            }
        }

        public System.Windows.Visibility PauseVisibility
        {
            get
            {
                if (_uiState == ScanUIState.Running)
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Collapsed;
                }
            }
        }

        public System.Windows.Visibility RescanVisibility
        {
            get
            {
                if (_uiState == ScanUIState.Idle)
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Collapsed;
                }
            }
        }

        public System.Windows.Visibility StopVisibility
        {
            get
            {
                if (_uiState == ScanUIState.Running ||
                    _uiState == ScanUIState.Paused)
                {
                    return System.Windows.Visibility.Visible;
                }
                else
                {
                    return System.Windows.Visibility.Collapsed;
                }
            }
        }

        public bool IsActive
        {
            get
            {
                // Any state other than Done counts as active, including Initializing, Paused and
                // Stopping.
                return _scan.State != Scan.States.Done;
            }
        }
        
        public List<ScanHistory> History
        {
            get
            {
                return _scan.HistoryList;
            }
        }

        /// <summary>
        /// Each read builds a fresh snapshot filtered on the host's current flag, so the view
        /// updates only when Offline is raised. Every target needs a non-null Share and Host here.
        /// </summary>
        public ObservableCollection<ScanTarget> Offline
        {
            get
            {
                List<ScanTarget> temp = _scan.Targets.Where((x) =>
                {
                    return x.Share.Host.IsHostOffline;
                }).ToList();
                return new ObservableCollection<ScanTarget>(temp);
            }
        }

        public ObservableCollection<ScanTarget> AccessDeny
        {
            get
            {
                // Built the same way as Offline, filtered on the access-denied flag.
                List<ScanTarget> temp = _scan.Targets.Where((x) =>
                {
                    return x.Share.Host.IsAccessDenied;
                }).ToList();
                return new ObservableCollection<ScanTarget>(temp);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}

/*
 * Edits scan settings for either one host group or one host. The outer view model takes a
 * HostGroup or Host, hands it to its DataObject and raises a change for dataObject so bindings
 * re-read it. DataObject keeps whichever entity was assigned last, clearing the other, and copies
 * the entity's numeric flags into bindable fields. Most setters write the value back into that
 * entity and save the shared DLPDbContext under its DbLock. For credentials, user name and scan
 * mode they also tell DLPNetworkModel that the group or host changed.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Screens {
    public class HostSettingsViewModel : DispatcherObject, INotifyPropertyChanged {

        /// <summary>
        /// Only one target is live at a time; the persisting setters check the group first, then
        /// the host, and with neither set only the save runs.
        /// </summary>
        public class DataObject {
            private HostGroup _pvtgroup;
            private Host _pvthost;

            /// <summary>
            /// value must not be null, since it is dereferenced at once. Loading goes straight into
            /// backing fields, bypassing the property setters, so selecting a group saves nothing.
            /// Flags stored as 1 become true and any other number false; ScanMode becomes its
            /// string form, for example 1 becomes "1".
            /// </summary>
            public HostGroup _group {
                get { return _pvtgroup; }
                set {
                    _pvtgroup = value;
                    _pvthost = null;
                    _isUseDefaultCredentials = _pvtgroup.IsDefaultScanCredentials == 1;
                    _userName = _pvtgroup.Login;
                    _isAssessShareRisk = _pvtgroup.IsAssessShareRisk == 1;
                    _isProfileShareContent = _pvtgroup.IsProfileShareContent == 1;
                    _scanMode = _pvtgroup.ScanMode.ToString();
                    ObjName = _pvtgroup.Name;
                }
            }

            /// <summary>
            /// Same loading as the group setter, except the user name comes from ScanUser rather
            /// than Login.
            /// </summary>
            public Host _host {
                get { return _pvthost; }
                set {
                    _pvthost = value;
                    _pvtgroup = null;
                    _isUseDefaultCredentials = _pvthost.IsDefaultScanCredentials == 1;
                    _userName = _pvthost.ScanUser;
                    _isAssessShareRisk = _pvthost.IsAssessShareRisk == 1;
                    _isProfileShareContent = _pvthost.IsProfileShareContent == 1;
                    _scanMode = _pvthost.ScanMode.ToString();
                    ObjName = _pvthost.Name;
                }
            }

            /// <summary>
            /// Hides group-only controls when the selected group is the model's AllHostsGroup; with
            /// a host selected it stays Visible.
            /// </summary>
            public Visibility AllHostsGroupVisibilityHelper {
                get { return (_pvtgroup!= null && _pvtgroup == DLPNetworkModel.Instance.AllHostsGroup) ? Visibility.Collapsed : Visibility.Visible; }
            }

            #region Scan Credentials

            private bool? _isUseDefaultCredentials = true;
            public bool? IsUseDefaultCredentials {
                get { return _isUseDefaultCredentials; }
                set {
                    _isUseDefaultCredentials = value;
                    // A null (indeterminate) value is written as 0, the same as false.
                    if (_isUseDefaultCredentials ?? false) {
                        if (_pvtgroup != null) {
                            _pvtgroup.IsDefaultScanCredentials = 1;
                        }
                        else if (_pvthost != null) {
                            _pvthost.IsDefaultScanCredentials = 1;
                        }
                    } else {
                        if (_pvtgroup != null) {
                            _pvtgroup.IsDefaultScanCredentials = 0;
                        }
                        else if (_pvthost != null) {
                            _pvthost.IsDefaultScanCredentials = 0;
                        }
                    }
                    // DbLock serializes this save with any other code taking the same lock on the
                    // shared context.
                    lock (DLPDbContext.Instance.DbLock) {
                        DLPDbContext.Instance.SaveChanges();
                    }
                    if (_pvtgroup != null) {
                        DLPNetworkModel.Instance.NotifyGroupChanged(_pvtgroup);
                    }
                    else if (_pvthost != null) {
                        DLPNetworkModel.Instance.NotifyHostChanged(_pvthost);
                    }
                }
            }

            /// <summary>
            /// Mirror of IsUseDefaultCredentials: true here means false there, and null stays null.
            /// Its setter writes only the backing field, so it neither updates the entity nor saves
            /// nor notifies.
            /// </summary>
            public bool? IsUseThisCredentials {
                get {
                    if (_isUseDefaultCredentials == null) return null;
                    return !(_isUseDefaultCredentials ?? false);
                }
                set { _isUseDefaultCredentials = value == null ? (bool?)null : !(value ?? false); }
            }

            private string _userName;
            public string UserName {
                get { return _userName; }
                // For a group the name goes to Login, for a host to ScanUser, matching where the
                // _group and _host setters read it from.
                set {
                    _userName = value;
                    if (_pvtgroup != null) {
                        _pvtgroup.Login = _userName;
                    }
                    else if (_pvthost != null) {
                        _pvthost.ScanUser = _userName;
                    }
                    lock (DLPDbContext.Instance.DbLock) {
                        DLPDbContext.Instance.SaveChanges();
                    }
                    if (_pvtgroup != null) {
                        DLPNetworkModel.Instance.NotifyGroupChanged(_pvtgroup);
                    }
                    else if (_pvthost != null) {
                        DLPNetworkModel.Instance.NotifyHostChanged(_pvthost);
                    }
                }
            }

            #endregion Scan Credentials

            #region Share Risk Assessment

            /// <summary>
            /// Saved like the credentials flag, with null written as 0, but no group or host change
            /// is sent to DLPNetworkModel.
            /// </summary>
            private bool? _isAssessShareRisk = true;
            public bool? IsAssessShareRisk {
                get { return _isAssessShareRisk; }
                set {
                    _isAssessShareRisk = value;
                    if (_isAssessShareRisk ?? false) {
                        if (_pvtgroup != null) {
                            _pvtgroup.IsAssessShareRisk = 1;
                        }
                        else if (_pvthost != null) {
                            _pvthost.IsAssessShareRisk = 1;
                        }
                    } else {
                        if (_pvtgroup != null) {
                            _pvtgroup.IsAssessShareRisk = 0;
                        }
                        else if (_pvthost != null) {
                            _pvthost.IsAssessShareRisk = 0;
                        }
                    }
                    lock (DLPDbContext.Instance.DbLock) {
                        DLPDbContext.Instance.SaveChanges();
                    }
                }
            }

            #endregion

            #region Profile Share Content

            /// <summary>
            /// Unlike the other flags this is a plain bool, so it has no indeterminate state; it
            /// also saves without a change notification.
            /// </summary>
            private bool _isProfileShareContent = true;
            public bool IsProfileShareContent {
                get { return _isProfileShareContent; }
                set {
                    _isProfileShareContent = value;
                    if (_isProfileShareContent) {
                        if (_pvtgroup != null) {
                            _pvtgroup.IsProfileShareContent = 1;
                        }
                        else if (_pvthost != null) {
                            _pvthost.IsProfileShareContent = 1;
                        }
                    } else {
                        if (_pvtgroup != null) {
                            _pvtgroup.IsProfileShareContent = 0;
                        }
                        else if (_pvthost != null) {
                            _pvthost.IsProfileShareContent = 0;
                        }
                    }
                    lock (DLPDbContext.Instance.DbLock) {
                        DLPDbContext.Instance.SaveChanges();
                    }
                }
            }

            #endregion


            #region Scan Mode

            private String _scanMode = "0";
            public string ScanMode {
                get {
                    return _scanMode;
                }
                set {
                    _scanMode = value;
                    var intScanMode = 0;
                    // Text that does not parse as an int leaves the entity's mode unchanged, yet
                    // the save and change notification below still run. Example: "1" stores 1, "x"
                    // stores nothing.
                    if (int.TryParse(_scanMode, out intScanMode)) {
                        if (_pvtgroup != null) {
                            _pvtgroup.ScanMode = intScanMode;
                        }
                        else if (_pvthost != null) {
                            _pvthost.ScanMode = intScanMode;
                        }
                    }
                    lock (DLPDbContext.Instance.DbLock) {
                        DLPDbContext.Instance.SaveChanges();
                    }
                    if (_pvtgroup != null) {
                        DLPNetworkModel.Instance.NotifyGroupChanged(_pvtgroup);
                    } else if (_pvthost != null) {
                        DLPNetworkModel.Instance.NotifyHostChanged(_pvthost);
                    }
                }
            }

            /// <summary>
            /// Asks the selected entity for its inherited mode and the group it comes from. Mode 1
            /// reads as Applet Mode and any other value as Network Mode; a null parent reads as
            /// "self". With nothing selected the text is Network Mode inherited from self.
            /// </summary>
            public string DefaultScanModeDescription {
                get {
                    HostGroup parent = null;
                    var effectiveMode = 0L;
                    if (_pvthost != null) {
                        effectiveMode = _pvthost.GetDefaultScanMode(out parent);
                    }
                    else if (_pvtgroup != null) {
                        effectiveMode =_pvtgroup.GetDefaultScanMode(out parent);
                    }
                    return String.Format("(Effective settings is {0} inherited from {1})",
                                         effectiveMode == 1L ? "Applet Mode" : "Network Mode",
                                         parent != null ? parent.Name : "self");
                }
            }

            /// <summary>
            /// Set from the entity's Name on assignment and not refreshed after that.
            /// </summary>
            public String ObjName { get; set; }

            #endregion
        }

        public HostSettingsViewModel() {
            dataObject = new DataObject();
        }

        public DataObject dataObject { get; set; }

        private HostGroup _hostGroup;
        public HostGroup HostGroup {
            get { return _hostGroup; }
            set {
                // The DataObject is the same instance, so this notification is what makes bindings
                // re-read its freshly loaded fields.
                _hostGroup = value;
                dataObject._group = _hostGroup;
                NotifyPropertyChanged("dataObject");
            }
        }

        private Host _host;
        public Host Host {
            get { return _host; }
            set {
                _host = value;
                dataObject._host = _host;
                NotifyPropertyChanged("dataObject");
            }
        }

        /// <summary>
        /// Held only here; nothing in this file copies it to the host or group or saves it.
        /// </summary>
        private string _password;
        public string Password {
            get { return _password; }
            set { _password = value; }
        }

        #region Event

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

    }
}

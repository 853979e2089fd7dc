/*
 * Backs a two-page import wizard that gathers hosts and their shares reported by a network scanner
 * and, on confirmation, adds the selected hosts to a host group. Scanner callbacks run off the UI
 * thread; each one starts a task on _uISyncContext that calls AddServer, UpdateServer or AddShare.
 * Those calls grow a single flat list in which every host entry is followed by its shares. The
 * pending tasks are kept in a bag, so CancelAllTasks can stop the scanner, detach its callbacks,
 * wait for MainTask and then drain the outstanding UI updates. Returning to page 0 cancels and
 * clears everything. OnDone commits the selected hosts inside one model transaction, with
 * temporary handlers attached that start share profiling.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Core.Network;
using DLP.Network.ShareEnumerator;
using DLPConsoleWPF.Core.EffectiveRights;
using DLPConsoleWPF.Common;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Management;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Windows.Baml2006;
using System.Xaml;
using NLog;


namespace DLPConsoleWPF.Dialogs
{
    /// <summary>
    /// The UI thread check and UI scheduling rely on _uiThread and _uISyncContext, which the class
    /// never assigns itself, so they must be set before any scanner callback arrives.
    /// CancelAllTasks and DeinitNetworkScanner dereference Cancellation, MainTask and
    /// NetworkScanner without null checks, so those must also exist before page 0 is shown again,
    /// or before OnDone or OnCancel runs.
    /// </summary>
    public class ImportHostBaseViewModel: DispatcherObject, INotifyPropertyChanged
    {
        // collection of host view models
        private Dictionary<string, HostViewModel> _hostsByName = new Dictionary<string, HostViewModel>();
        // collection of share view models
        private readonly ObservableCollection<HostShareViewModel> _hostShareVMs = new ObservableCollection<HostShareViewModel>();
        // comparison with LCSS type
        protected int _scanMode = -1;
        // use default credentials to query host properties and shares
        private bool _isUseDefaultCredentials = true;
        /// <summary>
        /// When true, OnDone starts profiling of the non-administrative shares of each committed
        /// host.
        /// </summary>
        public bool ProfileUserShares { get; set; }
        /// <summary>
        /// When true, OnDone starts profiling of the administrative shares of each committed host.
        /// </summary>
        public bool ProfileSystemShares { get; set; }
        private string _progressText = "";
        /// <summary>
        /// Serves as the divisor in NetworkProgress, which is why it starts at 1 and is reset to 1
        /// rather than 0.
        /// </summary>
        private int _networkTotal = 1;
        // collection of model tasks
        private ConcurrentBag<Task> _modelUpdateTasks = new ConcurrentBag<Task>();

        /// <summary>
        /// NetworkScanner have found specified server
        /// </summary>
        /// <param name="serverName">found server</param>
        /// <param name="domainName">server domain</param>
        /// <param name="ipAddress">server network address</param>
        public void AddServer(string serverName, string domainName, string ipAddress)
        {
            logger.Info("!AddServer()=> {0} {1}", serverName, domainName);
            // A server already registered is ignored entirely, so its scan settings and selection
            // stay as they were first set.
            if (_hostsByName.ContainsKey(serverName)) return;
            // The credentials and scan mode are captured at discovery time. If
            // IsUseDefaultCredentials changes later, hosts already found keep the Login and
            // Password they were created with. IsDefaultScanCredentials is stored as 1 or 0.
            Host hostResult = new Host
                                  {
                                      Name = serverName,
                                      Domain = domainName,
                                      IPAddress = ipAddress,
                                      IsDefaultScanCredentials = IsUseDefaultCredentials ? 1 : 0,
                                      ScanUser = Login,
                                      ScanPassword = Password,
                                      ScanMode = _scanMode
                                  };
            HostViewModel vm = new HostViewModel(hostResult);
            // Re-evaluates command CanExecute state whenever the host's selection changes, so
            // SelectAll and DeselectAll enable and disable as checkboxes are toggled.
            vm.PropertyChanged += ((o, p) =>
            {
                if (p.PropertyName.Equals("IsSelected"))
                {
                    CommandManager.InvalidateRequerySuggested();
                }
            });
            // Hosts are always appended, so the shares found later can be inserted right after
            // their host.
            _hostShareVMs.Add(vm);
            // New hosts start selected. The handler is already attached, so this assignment also
            // triggers a command requery.
            vm.IsSelected = true;
            NotifyPropertyChanged("IsCanSelectAll");
            // Registration happens after the entry is in the list, so a lookup by name always
            // finds an entry that is displayed.
            _hostsByName[hostResult.Name] = vm;
        }

        /// <summary>
        /// NetworkScanner have finished scan of specified server 
        /// </summary>
        /// <param name="serverName">scanned server</param>
        /// <param name="hostState">host state detected during scan</param>
        /// <param name="error">error descriptions</param>
        public void UpdateServer(string serverName, HostStates hostState, string error)
        {
            HostViewModel vm = null;
            // Names that were never added through AddServer are ignored without any status change.
            if (_hostsByName.TryGetValue(serverName, out vm))
            {
                // A null error means success and shows "Done"; any error text becomes the visible
                // status instead.
                vm.Status = error ?? "Done";
                if (vm.Host != null)
                {
                    logger.Debug("#CRITICAL UI SLOWDOWN 6# OnServerFinished()=> host = {0}, state = {1}", vm.Host.Name, error ?? "");
                    vm.Host.HostState = hostState;
                }
            }
        }

        /// <summary>
        /// NetworkScanner have found share at specified server
        /// </summary>
        /// <param name="serverName">scanned server</param>
        /// <param name="shareName">share name</param>
        /// <param name="securityRisk">share risk</param>
        /// <param name="isAdmin">administrative share</param>
        public void AddShare(string serverName, string shareName, RiskSeverity securityRisk, bool isAdmin)
        {
            logger.Info("AddShare()=> {0} {1}", serverName, shareName);
            // Computes where the new share goes: after the last existing share of serverName and
            // before the next host. For the list [A, A1, B] and a share on A, the loop matches A
            // at index 0, counts A1, then stops at host B, leaving insertIndex 2. The share lands
            // between A1 and B. If the host is last in the list, the loop runs to the end and the
            // insert appends.
            int insertIndex = 0;
            HostViewModel hostVM = null;
            foreach (HostShareViewModel vm in _hostShareVMs)
            {
                if (hostVM == null)
                {
                    if (vm is HostViewModel && vm.Name.Equals(serverName))
                    {
                        hostVM = vm as HostViewModel;
                    }
                }
                else
                {
                    // A second host entry marks the end of the matched host's share block.
                    if (vm is HostViewModel) break;
                }
                ++insertIndex;
            }
            // Fully qualified to tell the model Share apart from the ShareEnumerator Share type,
            // which is also imported. Both AccessRisk and Risk take the same computed severity.
            DLPConsoleWPF.Core.Share share = new DLPConsoleWPF.Core.Share()
            {
                Name = shareName,
                Host = hostVM.Host,
                AccessRisk = (int)securityRisk,
                Risk = (int)securityRisk,
                IsAdministrative = isAdmin
            };
            // Also added to the model host's own share list, which is what the profiling handlers
            // in OnDone enumerate.
            hostVM.Host.Shares.Add(share);

            hostVM.NotifyPropertyChanged("Share");
            ShareViewModel vmNew = new ShareViewModel(share, hostVM.Host);
            // The share entry is inserted into the flat list after the model is updated, so the
            // displayed entry always has a model share behind it.
            _hostShareVMs.Insert(insertIndex, vmNew);
        }

        /// <summary>
        /// Import dialog is closed by user using OK button
        /// </summary>
        public bool OnDone()
        {
            // Without a target group nothing is committed, tasks are not cancelled, and the method
            // still returns true. The return value tells the caller whether the dialog may close.
            if (HostGroup != null)
            {
                // A snapshot of the selected hosts taken before any prompt. The commit and the
                // later navigation both use this list.
                var selectedHostsVM = HostVMs.Where<HostViewModel>((h) => h.IsSelected).ToList();
                // The prompt appears only when hosts exist but none is selected. An empty result
                // list skips the prompt and continues with an empty commit.
                if (selectedHostsVM.Count == 0 && HostVMs.Count > 0)
                {
                    // no hosts is selected in UI
                    bool? result = new MessageDialog
                                       {
                                           Kind = MessageDialog.DialogKind.dkYesNo,
                                           Title = "Warning",
                                           Prompt = "No hosts selected. Would you like to close dialog anyway?"
                                       }.ShowDialog();
                    // A null result, meaning the dialog was closed without an answer, counts as No
                    // and keeps the dialog open.
                    if (result.HasValue && result.Value)
                    {
                        // user have confirmed close window output
                        return true;
                    }
                    // user have rejected close window operation
                    return false;
                }
                // cancel all background tasks
                CancelAllTasks();

                // The model calls this for each host it adds to the group. The profiling flags are
                // read at each call, and ToList takes the matching shares before profiling starts.
                DLPNetworkModel.OnHostAddedToGroupHandler addToGroupDelegate = ((g, h) =>
                      {
                          // this function is called on every host added to group
                          if (ProfileUserShares)
                          {
                              h.Shares.Where(s => !s.IsAdministrative).ToList().ForEach(SharesProfiler.Instance.StartProfiling);
                          }
                          if (ProfileSystemShares)
                          {
                              h.Shares.Where(s => s.IsAdministrative).ToList().ForEach(SharesProfiler.Instance.StartProfiling);
                          }
                      }
                );
                // Applies the same share selection when the model reports that a host it already
                // knew was updated rather than newly added.
                DLPNetworkModel.OnHostUpdatedHandler updateDelegate = ((h) =>
                {
                    // this function is called on every host updated
                    if (ProfileUserShares)
                    {
                        h.Shares.Where(s => !s.IsAdministrative).ToList().ForEach(SharesProfiler.Instance.StartProfiling);
                    }
                    if (ProfileSystemShares)
                    {
                        h.Shares.Where(s => s.IsAdministrative).ToList().ForEach(SharesProfiler.Instance.StartProfiling);
                    }
                });
                // The handlers stay subscribed only while the selected hosts are committed, and
                // are removed right after, so later model events elsewhere do not start profiling.
                DLPNetworkModel.Instance.OnHostAddedToGroup += addToGroupDelegate;
                DLPNetworkModel.Instance.OnHostUpdated += updateDelegate;
                using (new WaitCursor(null))
                {
                    // Every AddOrUpdateHost call runs inside one transaction scope, which is
                    // disposed once the last selected host has been passed to the model.
                    using (DLPNetworkModel.Instance.Transaction())
                    {
                        selectedHostsVM.ForEach(
                            h => DLPNetworkModel.Instance.AddOrUpdateHost(this.HostGroup.Id, h.Host));
                    }
                }
                DLPNetworkModel.Instance.OnHostUpdated -= updateDelegate;
                DLPNetworkModel.Instance.OnHostAddedToGroup -= addToGroupDelegate;
                
                // Opens the profile page of the first selected host. A host named SRV1 gives the
                // target "Host:SRV1:Profile".
                if (selectedHostsVM.Count > 0)
                {
                    Commands.Navigate.Execute(string.Format("Host:{0}:Profile", selectedHostsVM[0].Name), MasterPage.CurrentMasterPage);
                }
            }
            return true;
        }

        /// <summary>
        /// Import dialog is closed by user using Cancel button
        /// </summary>
        public void OnCancel()
        {
            // cancel all background tasks
            CancelAllTasks();
        }


        /// <summary>
        /// default user name
        /// </summary>
        private string _defaultLogin;
        /// <summary>
        /// Read-only. It is filled from the group's user when HostGroup is assigned.
        /// </summary>
        public string DefaultLogin
        {
            get
            {
                return _defaultLogin;
            }
        }
        /// <summary>
        /// default user password
        /// </summary>
        private string _defaultPassword;
        /// <summary>
        /// Read-only. It is filled from the group's password when HostGroup is assigned.
        /// </summary>
        public string DefaultPassword
        {
            get
            {
                return _defaultPassword;
            }
        }
        /// <summary>
        /// custom user name
        /// </summary>
        private string _customLogin;
        /// <summary>
        /// Seeded with the group's default user whenever a different non-null HostGroup is
        /// assigned, which overwrites any earlier custom entry.
        /// </summary>
        public string CustomLogin
        {
            get
            {
                return _customLogin;
            }
            set
            {
                _customLogin = value;
                NotifyPropertyChanged("CustomLogin");
            }
        }
        /// <summary>
        /// custom user password
        /// </summary>
        private string _customPassword;
        /// <summary>
        /// Seeded with the group's default password in the same way as CustomLogin.
        /// </summary>
        public string CustomPassword
        {
            get
            {
                return _customPassword;
            }
            set
            {
                _customPassword = value;
                NotifyPropertyChanged("CustomPassword");
            }
        }
        /// <summary>
        /// user name for network relations (domain\login) or (login)
        /// </summary>
        public string Login
        {
            get
            {
                // Evaluated on every read, so AddServer takes whichever credential set is active
                // at the moment a host is found.
                if (_isUseDefaultCredentials)
                {
                    // user default account
                    return DefaultLogin;
                }

                // user own account
                return CustomLogin;
            }
        }
        /// <summary>
        /// password for network relations
        /// </summary>
        public string Password
        {
            get
            {
                if (_isUseDefaultCredentials)
                {
                    // user default account
                    return DefaultPassword;
                }

                // user own account
                return CustomPassword;
            }
        }
        /// <summary>
        /// target host group for new hosts
        /// </summary>
        private HostGroup _hostGroup;
        public HostGroup HostGroup
        {
            get
            {
                return _hostGroup;
            }
            set
            {
                // Nothing happens when the same group is assigned again. Assigning null keeps the
                // previous default and custom credentials.
                if (_hostGroup != value)
                {
                    _hostGroup = value;
                    NotifyPropertyChanged("HostGroup");
                    if (_hostGroup != null)
                    {
                        _defaultLogin = _hostGroup.GetUser();
                        _defaultPassword = _hostGroup.GetPassword();
                        // These go through the property setters so bound fields show the new
                        // values.
                        CustomLogin = _defaultLogin;
                        CustomPassword = _defaultPassword;
                        // The description depends on HostGroup, so it is refreshed when a new
                        // group arrives.
                        NotifyPropertyChanged("DefaultScanModeDescription");
                    }
                }
            }
        }
        /// <summary>
        /// collection of host and share view models
        /// </summary>
        public ObservableCollection<HostShareViewModel> HostShareVMs
        {
            get
            {
                return _hostShareVMs;
            }
        }
        /// <summary>
        /// collection of host view models
        /// </summary>
        public List<HostViewModel> HostVMs
        {
            get
            {
                // Builds a new list by filtering the flat collection on every read. Changing the
                // returned list does not change HostShareVMs, and frequent calls re-scan the whole
                // collection.
                return HostShareVMs.OfType<HostViewModel>().ToList<HostViewModel>();
            }
        }
        public string DefaultScanModeDescription
        {
            get
            {
                if (HostGroup == null)
                {
                    return "";
                }

                // A group ScanMode of -1 means the setting comes from the all-hosts group, so that
                // group is named as the source. If AllHostsGroup is null, the label falls back to
                // the group's own name.
                HostGroup actualSource = HostGroup.ScanMode == -1L ?
                                                         DLPNetworkModel.Instance.AllHostsGroup : HostGroup;
                // An effective mode of 1 is described as "Applet Mode" and any other value as
                // "Network Mode". For example, a group with ScanMode -1 whose GetScanMode returns
                // 1 reads "Applet Mode inherited from" the all-hosts group's name.
                long effectiveScanMode = HostGroup.GetScanMode();
                return string.Format("(Effective settings is {0} inherited from {1})", 
                                                effectiveScanMode == 1L ? "Applet Mode" : "Network Mode",
                                                actualSource != null ? actualSource.Name : HostGroup.Name);
            }
        }


        /// <summary>
        /// LCSS mode for network scan
        /// </summary>
        public string ScanMode
        {
            get
            {
                return _scanMode.ToString();
            }

            set
            {
                int scanMode = 0;
                // TryParse writes 0 on failure, so "abc" or an empty string stores 0, while "-1"
                // stores -1.
                int.TryParse(value, out scanMode);
                _scanMode = scanMode;
                NotifyPropertyChanged("ScanMode");
            }
        }
        // count of scan steps
        private int _total;
        /// <summary>
        /// The scale of the progress bar. NetworkProgress maps scanned servers onto the range 0 to
        /// Total.
        /// </summary>
        public int Total
        {
            get
            {
                return _total;
            }
            set
            {
                // A notification is raised only when the value actually changes.
                if (_total != value)
                {
                    _total = value;
                    NotifyPropertyChanged("Total");
                }
            }
        }
        // current scan progress
        private int _progress;
        public int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                // Equal values raise no notification, which keeps repeated progress updates from
                // refreshing bindings.
                if (_progress != value)
                {
                    _progress = value;
                    NotifyPropertyChanged("Progress");
                }
            }
        }
        // flag to use default credentials to query host properties and shares
        public bool IsUseDefaultCredentials
        {
            get
            {
                return _isUseDefaultCredentials;
            }
            set
            {
                // Changing this flag affects only hosts found afterwards, since AddServer copies
                // the credentials at creation.
                if (_isUseDefaultCredentials != value)
                {
                    _isUseDefaultCredentials = value;
                    NotifyPropertyChanged("IsUseDefaultCredentials");
                }
            }
        }
        /// <summary>
        /// Always raises a notification, even when the text is unchanged.
        /// </summary>
        public string ProgressText
        {
            get
            {
                return _progressText;
            }
            set
            {
                _progressText = value;
                NotifyPropertyChanged("ProgressText");
            }
        }
        /// <summary>
        /// main running task
        /// </summary>
        private Task _mainTask;
        /// <summary>
        /// The scan task that CancelAllTasks waits for. It has to be assigned before any
        /// cancellation happens.
        /// </summary>
        public Task MainTask
        {
            get
            {
                return _mainTask;
            }
            set
            {
                _mainTask = value;
            }
        }
        /// <summary>
        /// cancellation source to stop running tasks
        /// </summary>
        private CancellationTokenSource _cancellation;
        /// <summary>
        /// Signalled first in CancelAllTasks, so background work that observes its token can stop
        /// early.
        /// </summary>
        public CancellationTokenSource Cancellation
        {
            get
            {
                return _cancellation;
            }
            set
            {
                _cancellation = value;
            }
        }
        /// <summary>
        /// cancel all background operations belongs to this dialog
        /// </summary>
        protected virtual void CancelAllTasks()
        {
            // The order is deliberate. The token is signalled, the scanner is stopped and its
            // callbacks are detached so no new UI tasks join the bag. Only then does the code wait
            // for the main task and finally drain the update tasks already queued.
            Cancellation.Cancel();
            NetworkScanner.StopScan();
            // remove any event handlers
            DeinitNetworkScanner();
            // wait working task to be complete
            logger.Info("CancelAllTasks()=> waiting for main task");
            // This blocks the calling thread until the main scan task ends.
            MainTask.Wait();
            logger.Info("CancelAllTasks()=> waiting for main task ... done");
            // wait UI update tasks to be complete
            WaitUpdateTasksComplete();
        }

        /// <summary>
        /// called when current page is changed
        /// </summary>
        /// <param name="index">current page index
        /// - 0, first page has been showed
        /// - 1, second page has been showed
        /// </param>
        protected virtual void OnCurrentPageChanged(int index)
        {
            // Only page 0 triggers a reset in the base class. Clearing _hostsByName lets servers
            // found again by a later scan be added anew instead of being ignored as duplicates.
            if (index == 0)
            {
                CancelAllTasks();
                // clear all 
                SetProgressTextSafe("");
                // Reset to 1, not 0, because NetworkProgress divides by this value.
                SetNetworkTotalSafe(1);
                SetNetworkProgressSafe(0);
                _hostsByName.Clear();
                _hostShareVMs.Clear();
            }
        }
        /// <summary>
        /// try to retrieve canonical name of specified host with given network name or ip
        /// </summary>
        /// <param name="serverNameOrIp">host name or ip address</param>
        /// <returns>server name in casing with which host has been announced in domain</returns>
        public string NormalizedServerName(string serverNameOrIp)
        {
            // Returns an empty string until a scanner exists. The same rule holds for
            // NormalizedDomainName and NormalizedIpAddress.
            if (_networkScanner == null)
            {
                return string.Empty;
            }
            return _networkScanner.NormalizedServerName(serverNameOrIp);
        }
        /// <summary>
        /// try to retrieve host domain with specified network name or ip
        /// </summary>
        /// <param name="serverNameOrIp">host name or ip address</param>
        /// <returns>host domain</returns>
        public string NormalizedDomainName(string serverNameOrIp)
        {
            if (_networkScanner == null)
            {
                return string.Empty;
            }
            return _networkScanner.NormalizedDomainName(serverNameOrIp);
        }
        /// <summary>
        /// try to retrieve network address of specified host with given network name or ip
        /// </summary>
        /// <param name="serverNameOrIp">host name or ip address</param>
        /// <returns>network address</returns>
        public string NormalizedIpAddress(string serverNameOrIp)
        {
            if (_networkScanner == null)
            {
                return string.Empty;
            }
            return _networkScanner.NormalizedIpAddress(serverNameOrIp);
        }
        // total number of servers to scan
        public int NetworkTotal
        {
            get
            {
                return _networkTotal;
            }
            set
            {
                // Raises no notification. The new total only takes effect the next time
                // NetworkProgress is assigned.
                _networkTotal = value;
            }
        }
        // number of servers, which has been scanned
        private int _networkProgress;
        public int NetworkProgress
        {
            get
            {
                return _networkProgress;
            }
            set
            {
                _networkProgress = value;
                // Multiplying before dividing keeps integer precision. With 3 servers scanned,
                // Total 100 and NetworkTotal 8, the result is 300 / 8 = 37, truncated.
                Progress = _networkProgress * Total / _networkTotal;
                // Reaching or passing Total also replaces the status text with "Done!".
                if (Progress >= Total)
                {
                    ProgressText = "Done!";
                }
            }
        }
        /// <summary>
        /// set ui value 'NetworkProgress' from non-ui thread
        /// </summary>
        /// <param name="val">network progress</param>
        protected void SetNetworkProgressSafe(int val)
        {
            // On the UI thread the value is assigned directly. Otherwise the assignment is
            // scheduled on the UI scheduler with the default factory token and options, and the
            // task is recorded so cancellation can wait for it.
            if (Thread.CurrentThread == _uiThread)
            {
                NetworkProgress = val;
                return;
            }
            var task = Task.Factory.StartNew(o => NetworkProgress = (int)o,
                                                val,
                                                Task.Factory.CancellationToken,
                                                Task.Factory.CreationOptions,
                                                _uISyncContext);
            _modelUpdateTasks.Add(task);
        }
        /// <summary>
        /// update ui value 'NetworkProgress' from non-ui thread
        /// </summary>
        /// <param name="inc">network progress increment</param>
        protected void UpdateNetworkProgressSafe(int inc)
        {
            if (Thread.CurrentThread == _uiThread)
            {
                NetworkProgress += inc;
                return;
            }
            // The read and the add both happen inside the UI-scheduled task, so increments coming
            // from several threads run one after another on the UI thread.
            var task = Task.Factory.StartNew(o => NetworkProgress += (int)o,
                                                inc,
                                                Task.Factory.CancellationToken,
                                                Task.Factory.CreationOptions,
                                                _uISyncContext);
            _modelUpdateTasks.Add(task);
        }
        /// <summary>
        /// set ui value 'NetworkTotal' from non-ui thread
        /// </summary>
        /// <param name="val">network total servers</param>
        protected void SetNetworkTotalSafe(int val)
        {
            if (Thread.CurrentThread == _uiThread)
            {
                NetworkTotal = val;
                return;
            }
            // Same marshalling pattern as SetNetworkProgressSafe, applied to the divisor used by
            // NetworkProgress.
            var task =Task.Factory.StartNew(o => NetworkTotal = (int)o,
                                                val,
                                                Task.Factory.CancellationToken,
                                                Task.Factory.CreationOptions,
                                                _uISyncContext);
            _modelUpdateTasks.Add(task);
        }
        /// <summary>
        /// set ui value 'ProgressText' from non-ui thread
        /// </summary>
        /// <param name="text">progress text</param>
        protected void SetProgressTextSafe(string text)
        {
            if (Thread.CurrentThread == _uiThread)
            {
                ProgressText = text;
                return;
            }
            // The text travels as the task state and is read back with an as-cast, so a null text
            // is assigned as null.
            var task = Task.Factory.StartNew(o => ProgressText = o as string,
                                            text,
                                            Task.Factory.CancellationToken,
                                            Task.Factory.CreationOptions,
                                            _uISyncContext);
            _modelUpdateTasks.Add(task);
        }
        /// <summary>
        /// Removes and waits for recorded UI update tasks until the bag is empty, including any
        /// tasks added while draining. The final check logs if something slipped in after the loop
        /// ended.
        /// </summary>
        protected void WaitUpdateTasksComplete()
        {
            Task task;
            while (_modelUpdateTasks.TryTake(out task))
            {
                if (!task.IsCompleted)
                {
                    logger.Warn("OnCurrentPageChanged()=> Task is not completed, waiting...");
                }
                // wait until all queries are finished
                try
                {
                    // Wait rethrows a faulted or cancelled task as an exception. Swallowing it
                    // here lets the remaining tasks still be drained.
                    task.Wait();
                }
                catch { }
                if (!task.IsCompleted)
                {
                    logger.Warn("OnCurrentPageChanged()=> Task is not completed");
                }
            }
            if (!_modelUpdateTasks.IsEmpty)
            {
                logger.Warn("OnCurrentPageChanged()=> Not all tasks completed");
            }
        }
        private void OnServerFound(string server, string domain, string ip)
        {
            logger.Info("OnServerFound()=> {0} {1}", server, domain);
            // The arguments travel as the task state. The string array passes the object[] check
            // through array covariance, and the length check guards the unpacking.
            Task task = Task.Factory.StartNew(o =>
            {
                var pram = o as object[];
                if (pram != null && pram.Length == 3)
                {
                    AddServer(pram[0] as string, pram[1] as string, pram[2] as string);
                }
            },
            new[] { server, domain, ip },
            Task.Factory.CancellationToken,
            Task.Factory.CreationOptions,
            _uISyncContext
            );
            _modelUpdateTasks.Add(task);
        }

        private void OnServerFinished(string server, HostStates hostState, string error)
        {
            logger.Info("OnServerFinished()=> {0} {1}", server, error);
            Task task = Task.Factory.StartNew(o =>
            {
                var pram = o as object[];
                if (pram != null && pram.Length == 3)
                {
                    // The host state is boxed inside the object array and unboxed by this cast.
                    ServerFinished(pram[0] as string, (HostStates)pram[1], pram[2] as string);
                }
            },
            new object[] { server, hostState, error },
            Task.Factory.CancellationToken,
            Task.Factory.CreationOptions,
            _uISyncContext
            );
            _modelUpdateTasks.Add(task);
        }

        private void OnShareFound(string server, DLP.Network.ShareEnumerator.Share share)
        {
            logger.Info("OnShareFound()=> {0} {1}", server, share.NetName);
            // The risk is computed on the scanner's thread before queuing, so the UI task only
            // builds and inserts the entries.
            RiskSeverity securityRisk = SecurityRiskCalculation.CalculateSecurityRisk(share.NetName, share.ShareSD, share.ShareSDResolved,
                                                                                     share.ObjectSD, share.ObjectSDResolved, share.ShareType);
            Task task = Task.Factory.StartNew(o =>
              {
                  var pram = o as object[];
                  if (pram != null && pram.Length == 4)
                  {
                      // Only shares of type Special are flagged as administrative, which is the
                      // flag the profiling options filter on.
                      AddShare(pram[0] as string, pram[1] as string, (RiskSeverity)pram[2], (ShareType)pram[3] == ShareType.Special);
                  }
              },
              new object[] { server, share.NetName, securityRisk, share.ShareType },
              Task.Factory.CancellationToken,
              Task.Factory.CreationOptions,
              _uISyncContext
              );
            _modelUpdateTasks.Add(task);
        }

        private void OnServersInvestigated()
        {
            // Runs the virtual ServersInvestigated hook on the UI thread, so subclasses can touch
            // bound state there.
            Task task = Task.Factory.StartNew(() => ServersInvestigated(),
                                            Task.Factory.CancellationToken,
                                            Task.Factory.CreationOptions,
                                            _uISyncContext);
            _modelUpdateTasks.Add(task);
        }

        private void OnNetworkInvestigated()
        {
            Task task = Task.Factory.StartNew(() => NetworkInvestigated(),
                                            Task.Factory.CancellationToken,
                                            Task.Factory.CreationOptions,
                                            _uISyncContext);
            _modelUpdateTasks.Add(task);
        }
        /// <summary>
        /// NetworkScanner have finished scan of specified server
        /// </summary>
        /// <param name="serverName">scanned server</param>
        /// <param name="hostState">host state detected during scan</param>
        /// <param name="error">error descriptions</param>
        protected virtual void ServerFinished(string serverName, HostStates hostState, string error)
        {
            // The base behaviour only updates the host entry. Subclasses can override it to add
            // work on the UI thread.
            UpdateServer(serverName, hostState, error);
        }

        /// <summary>
        /// NetworkScanner has been finished topology investigation
        /// </summary>
        protected virtual void ServersInvestigated()
        {
            // Runs on the UI thread through OnServersInvestigated, so these assign directly.
            // Setting progress to NetworkTotal drives Progress to Total, which already sets
            // "Done!".
            SetNetworkProgressSafe(NetworkTotal);
            SetProgressTextSafe("Done!");
        }
        /// <summary>
        /// NetworkScanner has been finished view information about servers queries
        /// </summary>
        protected virtual void NetworkInvestigated()
        {
            // Same completion handling as ServersInvestigated, triggered by the
            // network-investigated callback.
            SetNetworkProgressSafe(NetworkTotal);
            SetProgressTextSafe("Done!");
        }
        /// <summary>
        /// init NetworkScanner and subscribe to its events
        /// </summary>
        protected virtual void InitNetworkScanner()
        {
            // A new scanner is created each time. Callbacks are assigned rather than added, so
            // each slot holds exactly one handler that forwards to the UI-marshalling methods.
            _networkScanner = new NetworkScanner();
            _networkScanner.OnServerFound = (server, domain, ip) => OnServerFound(server, domain, ip);
            _networkScanner.OnServerFinished = (server, hostState, error) => OnServerFinished(server, hostState, error);
            _networkScanner.OnShareFound = (server, share) => OnShareFound(server, share);
            _networkScanner.OnServersInvestigated = () => OnServersInvestigated();
            _networkScanner.OnNetworkInvestigated = () => OnNetworkInvestigated();
        }
        /// <summary>
        /// deinit NetworkScanner and unsubscribe from its events
        /// </summary>
        protected virtual void DeinitNetworkScanner()
        {
            // Nulling every callback means a scanner still finishing its work no longer queues UI
            // tasks. This requires that a scanner has been created.
            _networkScanner.OnServerFound = null;
            _networkScanner.OnServerFinished = null;
            _networkScanner.OnShareFound = null;
            _networkScanner.OnServersInvestigated = null;
            _networkScanner.OnNetworkInvestigated = null;
        }
        /// <summary>
        /// deinit and init NetworkScanner
        /// </summary>
        protected virtual void ReinitNetworkScanner()
        {
            // Detaches the old scanner's callbacks before replacing it, so the old instance cannot
            // keep reporting into this view model.
            DeinitNetworkScanner();
            InitNetworkScanner();
        }
        /// <summary>
        /// network scanner which navigates domain as whole
        /// </summary>
        private NetworkScanner _networkScanner;
        /// <summary>
        /// Assigning through this setter does not wire any callbacks; only InitNetworkScanner does
        /// that.
        /// </summary>
        public NetworkScanner NetworkScanner
        {
            get { return _networkScanner; }
            set { _networkScanner = value; }
        }

        /// <summary>
        /// current import wizard page index
        /// </summary>
        private int _currentPage;
        public int CurrentPage
        {
            get
            {
                return _currentPage;
            }
            set
            {
                // Assigning the current page again does nothing, so no reset or hook runs.
                if (_currentPage != value)
                {
                    _currentPage = value;
                    // Going back to page 0 cancels and clears through the hook, then clears again
                    // and zeroes Progress with explicit notifications for the bound views.
                    if (_currentPage == 0)
                    {
                        OnCurrentPageChanged(0);
                        HostShareVMs.Clear();
                        Progress = 0;
                        NotifyPropertyChanged("HostShareVMs");
                        NotifyPropertyChanged("Progress");
                    }
                    NotifyPropertyChanged("CurrentPage");
                    // The page 1 hook runs after CurrentPage is announced. The base hook ignores
                    // index 1, leaving the action to subclasses.
                    if (_currentPage == 1)
                    {
                        OnCurrentPageChanged(1);
                    }
                }
            }
        }
        private RelayCommand _selectAllCommand;
        public RelayCommand SelectAllCommand
        {
            get
            {
                // Created on first access and cached, so bindings always see the same command
                // instance.
                return _selectAllCommand ??
                    (_selectAllCommand =
                        new RelayCommand(param => this.OnSelectAll(), param => this.CanSelectAll()));
            }
        }
        private void OnSelectAll()
        {
            HostVMs.ForEach((h) => h.IsSelected = true);
        }

        private bool CanSelectAll()
        {
            // Enabled while at least one host is unselected. With no hosts, 0 equals 0 and the
            // command is disabled.
            return HostVMs.Count(h => h.IsSelected) != HostVMs.Count;
        }

        private RelayCommand _deselectAllCommand;
        public RelayCommand DeselectAllCommand
        {
            get
            {
                return _deselectAllCommand ??
                    (_deselectAllCommand =
                        new RelayCommand(param => this.OnDeselectAll(), param => this.CanDeselectAll()));
            }
        }
        private void OnDeselectAll()
        {
            HostVMs.ForEach((h) => h.IsSelected = false);
        }

        private bool CanDeselectAll()
        {
            // Enabled as long as any host is selected.
            return HostVMs.Count(h => h.IsSelected) != 0;
        }

        private RelayCommand _nextCommand;
        public RelayCommand NextCommand
        {
            get
            {
                return _nextCommand ??
                    (_nextCommand =
                        new RelayCommand(param => this.OnNext(), param => this.CanNext()));
            }
        }

        private void OnNext()
        {
            // Goes through the CurrentPage setter, so the page hooks run.
            CurrentPage++;
        }

        protected virtual bool CanNext()
        {
            // The base wizard has pages 0 and 1 only, so Next is available only on page 0.
            // Subclasses may override this.
            return CurrentPage < 1;
        }

        private RelayCommand _prevCommand;
        public RelayCommand PrevCommand
        {
            get
            {
                return _prevCommand ??
                    (_prevCommand =
                        new RelayCommand(param => this.OnPrev(), param => this.CanPrev()));
            }
        }

        private void OnPrev()
        {
            CurrentPage--;
        }

        private bool CanPrev()
        {
            // Back is available on any page after the first.
            return CurrentPage > 0;
        }

        /// <summary>
        /// The scheduler on which every marshalled update runs. _uiThread is compared with the
        /// current thread to decide whether an update can be applied directly.
        /// </summary>
        protected TaskScheduler _uISyncContext;
        protected Thread _uiThread;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name. Some names raised in this class, such as
        /// "Share" on the host entry and "IsCanSelectAll", are only strings and are not checked
        /// against real properties.
        /// </summary>
        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// One shared logger for all instances, named after this class.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
    }
}

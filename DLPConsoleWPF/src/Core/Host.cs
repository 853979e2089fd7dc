/*
 * Represents one scanned network host as an entity in the "Host" table, holding its name, address,
 * risk, scan settings, an encrypted scan password and its shares. Scan mode and credentials
 * resolve through a chain: first the host's own value, then the first of its groups other than the
 * all-hosts group that overrides it, then the all-hosts group, and for credentials finally the
 * application settings. Share lists come either from direct enumeration under impersonation
 * (GetShares) or from a NetworkScanner run behind a modal spinner dialog. Both paths end in
 * UpdateShares, which merges the list into Shares under the database lock, saves and notifies the
 * network model. Host state is kept in memory only and decides whether an empty share list may
 * clear the stored shares.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

using DLP.Network.ShareEnumerator;
using NLog;
using DLPCommon;
using DLPNetworkModel = DLPConsoleWPF.Core.DLPNetworkModel;
using DLPDbContext = DLPConsoleWPF.Core.DLPDbContext;
using RiskSeverity = DLPConsoleWPF.Core.RiskSeverity;
using SecurityRiskCalculation = DLPConsoleWPF.Core.EffectiveRights.SecurityRiskCalculation;
using NetworkScanner = DLPConsoleWPF.Core.Network.NetworkScanner;
using DLPConsoleWPF.Dialogs;
using System.Windows;
using System.Windows.Media;
using DLPConsoleWPF.Properties;
using DLPCrypter = DLPConsoleWPF.Core.DLPCrypter;
using MessageDialog = DLPConsoleWPF.Dialogs.MessageDialog;
using Spinner = DLPConsoleWPF.Dialogs.Spinner;

namespace DLPConsoleWPF.Core
{
    /// <summary>
    /// Members marked NotMapped are not persisted: the host state, the decrypted password and the
    /// two state checks. The password reaches the database through ScanPasswordEntity instead.
    /// </summary>
    [Table("Host")]
    public class Host
    {
      private static Logger logger = LogManager.GetCurrentClassLogger();

        private string _domainName;
        private string _ipAddress;
        public RiskSeverity Risk;
        public DateTime LastScanned;

        /// <summary>
        /// Set by scans and read by UpdateShares to decide whether an empty result can be trusted.
        /// </summary>
        private HostStates _hostState;

        private string _scanUser;
        private string _scanPassword;
        private NetworkScanner _scanner;
        /// <summary>
        /// The scanner's finish callback closes the dialog through this field, so the field must be
        /// assigned before the scan starts.
        /// </summary>
        private MessageDialog _refreshSharesForSelectedHostDialog;

        public Host(string host, string userName, string scanPassword, int scanMode, RiskSeverity risk, DateTime lastScanned)
            : this()
        {
            Name = host;
            ScanMode = scanMode;
            Risk = risk;

            // Credentials are stored only when both user name and password are non-empty.
            // Otherwise the host is flagged to use inherited or default credentials, and ScanUser
            // and the password stay null.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(scanPassword))
            {
                IsDefaultScanCredentials = 1;
            }
            else
            {
                IsDefaultScanCredentials = 0;
                ScanUser = userName;
                // Goes through the ScanPassword setter, so the value is stored encrypted.
                ScanPassword = scanPassword;
            }

            LastScanned = lastScanned;
        }

        // default constructor MUST! be there!
        public Host()
        {
            // Every instance gets a new Id and starts with inherited credentials, including
            // instances built through the other constructor.
            Id = Guid.NewGuid();
            
            IsDefaultScanCredentials = 1;
            ScanMode = 0;
        }

        private string _name = "";

        public Guid Id { get; set; }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // Removes every pair of backslashes, so \\SERVER becomes SERVER while a single
                // backslash is kept. A null value throws here.
                _name = value.Replace(@"\\", @"");
            }
        }
        public string Domain { get { return _domainName; } set { _domainName = value; } }
        public string IPAddress { get { return _ipAddress; } set { _ipAddress = value; } }

        [NotMapped]
        public HostStates HostState
        {
            get
            {
                return _hostState;
            }
            set
            {
                if (_hostState != value)
                {
                    _hostState = value;
                }
            }
        }

        public void SetHostStateWithAdditionalCheck(HostStates state)
        {
            // Only an actual change is considered. Offline is accepted only after CheckOffline
            // throws SmbPortClosedException. If the check returns normally, the current state is
            // kept, and any other exception propagates to the caller.
            if (_hostState != state)
            {
                if (state == HostStates.Offline)
                {
                    // make sure the host SMB port is closed
                    try
                    {
                        // The timeout setting is multiplied by 1000 before being passed on.
                        DLPCommon.AccessCheck.CheckOffline(Name, Properties.Settings.Default.CheckOfflineTimeout * 1000);
                    }
                    catch (SmbPortClosedException ex)
                    {
                        // Here the exception is the confirmation, so it is logged and the state
                        // becomes Offline.
                        _hostState = state;
                        logger.Error(ex.ToString());
                    }

                }
                else
                {
                    _hostState = state;
                }
            }
        }

        [NotMapped]
        public Boolean IsHostOffline
        {
            get
            {
                return HostState == HostStates.Offline;
            }
        }

        [NotMapped]
        public Boolean IsAccessDenied
        {
            get
            {
                return HostState == HostStates.AccessDenied;
            }
        }

        public string ScanUser
        {
            get { return _scanUser; }
            set
            {
                _scanUser = value;
            }
        }

        /// <summary>
        /// Reads decrypt the stored value with TryDecrypt, and writes through this property store
        /// the encrypted form.
        /// </summary>
        [NotMapped]
        public string ScanPassword { get { return DLPCrypter.TryDecrypt(_scanPassword); } set { _scanPassword = DLPCrypter.Encrypt(value); } }

        /// <summary>
        /// Exposes the raw stored value to the database under the ScanPassword column, bypassing
        /// encryption and decryption.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("ScanPassword")]
        public string ScanPasswordEntity { get { return _scanPassword; } set { _scanPassword = value; } } // only for the database use

        public long Type { get; set; }
        public long ScanMode { get; set; }
        /// <summary>
        /// A value of 1 means credentials are inherited (see GetUser and GetPassword). Any other
        /// value means the host's own ScanUser and ScanPassword are used.
        /// </summary>
        public long IsDefaultScanCredentials { get; set; }
        public long IsAssessShareRisk { get; set; }
        public long IsProfileShareContent { get; set; }

        List<Share> _shares = new List<Share>();
        List<HostGroup> _hostGroup = new List<HostGroup>();

        public virtual List<Share> Shares { get { return _shares; } set { _shares = value; } }
        public virtual List<HostGroup> HostGroups { get { return _hostGroup; } set { _hostGroup = value; } }

        /// <summary>
        /// A ScanMode of -1 means inherit, and only the first overriding group in list order
        /// counts. Example: own -1 with groups [all-hosts 2, G1 -1, G2 3] gives 3. If G2 were also
        /// -1, the result would be 2 from the all-hosts group.
        /// </summary>
        public long GetScanMode()
        {
            if (ScanMode != -1)
                return ScanMode;

            foreach (var hg in _hostGroup)
                if (hg != DLPNetworkModel.Instance.AllHostsGroup && hg.ScanMode != -1)
                    return hg.ScanMode;

            return DLPNetworkModel.Instance.AllHostsGroup.ScanMode;
        }

        /// <summary>
        /// Uses the same group chain as GetScanMode but ignores the host's own value, and reports
        /// through inheritedFrom which group supplied the mode. It falls back to the all-hosts
        /// group even when that group is not in HostGroups.
        /// </summary>
        public long GetDefaultScanMode(out HostGroup inheritedFrom)
        {
            foreach (var hg in _hostGroup)
                if (hg != DLPNetworkModel.Instance.AllHostsGroup && hg.ScanMode != -1)
                {
                    inheritedFrom = hg;
                    return hg.ScanMode;
                }

            inheritedFrom = DLPNetworkModel.Instance.AllHostsGroup;
            return DLPNetworkModel.Instance.AllHostsGroup.ScanMode;
        }

        /// <summary>
        /// Returns the host's own ScanUser when its flag is not 1. Otherwise it takes the first
        /// non-all-hosts group whose flag is not 1, then the all-hosts group if its flag is not 1,
        /// and finally the default login from settings.
        /// </summary>
        public string GetUser()
        {
            if (IsDefaultScanCredentials != 1)
                return ScanUser;

            foreach (var hg in _hostGroup)
                if (hg != DLPNetworkModel.Instance.AllHostsGroup && hg.IsDefaultScanCredentials != 1)
                    return hg.Login;

            if (DLPNetworkModel.Instance.AllHostsGroup.IsDefaultScanCredentials != 1)
                return DLPNetworkModel.Instance.AllHostsGroup.Login;

            return Settings.Default.DefaultLogin;
        }

        /// <summary>
        /// Follows the same order as GetUser, so user and password come from the same level. Only
        /// the settings password is decrypted here; group passwords are returned as the group
        /// property gives them.
        /// </summary>
        public string GetPassword()
        {
            if (IsDefaultScanCredentials != 1)
                return ScanPassword;

            foreach (var hg in _hostGroup)
                if (hg != DLPNetworkModel.Instance.AllHostsGroup && hg.IsDefaultScanCredentials != 1)
                    return hg.Password;

            if (DLPNetworkModel.Instance.AllHostsGroup.IsDefaultScanCredentials != 1)
                return DLPNetworkModel.Instance.AllHostsGroup.Password;

            return DLPCrypter.TryDecrypt(Settings.Default.DefaultPassword);
        }

        public void UpdateShares(List<Share> shares)
        {
            // An empty result from a host that is offline or denied access keeps the stored shares
            // and only notifies listeners. An empty result from an online host removes all shares
            // below.
            if (shares.Count == 0)
            {
                if (IsHostOffline || IsAccessDenied)
                {
                    DLPNetworkModel.Instance.NotifyHostUpdated(this);
                    return;
                }
            }

            lock (DLPDbContext.Instance.DbLock)
            {
                // After the intersection, the set holds names present in both the stored and
                // incoming lists. Example: stored {A,B} and incoming {B,C} give {B}, so A is
                // removed, B updated in place and C added.
                HashSet<string> currentShareNames = new HashSet<string>(Shares.Select(s => s.Name));
                currentShareNames.IntersectWith((from sh in shares select sh.Name).ToList());

                for (int i = 0; i < Shares.Count; i++)
                {
                    string shareName = Shares[i].Name;
                    if (!currentShareNames.Contains(shareName))
                    {
                        // Removing shifts later items down, so the index steps back to revisit the
                        // current slot.
                        Shares.RemoveAt(i);
                        if (Shares.Count != 0)
                        i--;
                        continue;
                    }
                    // When incoming names are duplicated, only the first match supplies the
                    // update.
                    Share dtfoundSh = shares.FirstOrDefault(s => s.Name == shareName);
                    if (dtfoundSh != null) // then it already exist, update the share info without 'ProfileShareContent' cause scan doesn't know about it 
                    {
                        Share s = Shares[i];
                        s.IsAdministrative = dtfoundSh.IsAdministrative;
                        if (!string.IsNullOrEmpty(dtfoundSh.SerializedProfile)) // but if it had been there, copy the serialized version of it from the dtfoundSh
                        {
                            s.SerializedProfile = dtfoundSh.SerializedProfile;
                            s.LoadProfile(); // deserialize the profile
                        }
                        s.AccessRisk = dtfoundSh.AccessRisk;
                    }
                }

                var dtAllHostSharesCopy = shares.ToList();
                foreach (var dtPassedSh in dtAllHostSharesCopy)
                    if (!currentShareNames.Contains(dtPassedSh.Name))
                    {
                        // An incoming share still attached to another host is removed from that
                        // host's list before being re-parented here.
                        if (dtPassedSh.Host != this)
                        {
                            if (dtPassedSh.Host != null)
                                dtPassedSh.Host.Shares.Remove(dtPassedSh);
                            dtPassedSh.Host = this;
                        }
                        Shares.Add(dtPassedSh);
                    }

                // Saved while the lock is still held; the notification runs after the lock is
                // released.
                DLPDbContext.Instance.SaveChanges();
            }
            DLPNetworkModel.Instance.NotifyHostUpdated(this);
        }

        /// <summary>
        /// Enumerates shares while impersonating the resolved credentials, updates HostState from
        /// the enumeration status, and returns new Share objects with a computed access risk.
        /// Shares and the database are left to UpdateShares.
        /// </summary>
        public List<Share> GetShares()
        {
            List<Share> res = new List<Share>();
            // Impersonate user
            using (Impersonator imp = new Impersonator())
            {
                imp.Impersonate(Name, GetUser(), GetPassword());
                ShareCollection shares = new ShareCollection(Name);

                if (shares != null) // will be set as AccessDenied, Offline or Online accordingly to the result here.
                {
                    ShareCollection.Status status = shares.GetStatus();
                    logger.Debug("#CRITICAL UI SLOWDOWN 3# GetShares()=> host = {0}, state = {1}", Name, status);
                    // AccessDenied maps to AccessDenied and ServerUnavailable to Offline; any
                    // other status counts as Online. Offline still has to pass the SMB port check
                    // in SetHostStateWithAdditionalCheck.
                    if (status == ShareCollection.Status.AccessDenied)
                        SetHostStateWithAdditionalCheck(HostStates.AccessDenied);
                    else if (status == ShareCollection.Status.ServerUnavailable)
                        SetHostStateWithAdditionalCheck(HostStates.Offline);
                    else
                        SetHostStateWithAdditionalCheck(HostStates.Online);
                }

                foreach (DLP.Network.ShareEnumerator.Share sh in shares)
                {
                    // The risk is computed from the share and object security descriptors and the
                    // share type. Special shares are marked administrative.
                    RiskSeverity secRisk = SecurityRiskCalculation.CalculateSecurityRisk(sh.NetName, sh.ShareSD, sh.ShareSDResolved, sh.ObjectSD, sh.ObjectSDResolved, sh.ShareType);
                    var shr = new Share()
                    {
                        Name = sh.NetName, 
                        AccessRisk = (int)secRisk,                  
                        IsAdministrative = sh.ShareType == ShareType.Special,
                        Host = this           
            };
                    res.Add(shr);
                }
            }
            return res;
        }

        /// <summary>
        /// Stops unless a host with the same Name exists in the all-hosts group. The merge is then
        /// applied to this instance, not to the one found.
        /// </summary>
        public void RefreshShares()
        {
            Host hostFromDb = DLPNetworkModel.Instance.AllHostsGroup.Hosts.FirstOrDefault(h => h.Name == Name) as Host;
            if (hostFromDb == null)
              return;
            UpdateShares(GetShares());
        }

        private void CancelRefreshSharesForSelectedHost()
        {
            // Clears the three scanner callbacks and drops the scanner, so this host's handlers
            // are detached from it.
            if (_scanner != null)
            {
                _scanner.OnServerFound = null;
                _scanner.OnShareFound = null;
                _scanner.OnServerFinished = null;
                _scanner = null;
            }
        }

        public Boolean IsProfilingActive()
        {
            lock (DLPDbContext.Instance.DbLock)
            {
                // True when any share is in a profiling state other than Idle.
                return Shares.Any(s => s.ProfilingState != Share.ProfilingStates.Idle);
            }
        }

        public Boolean IsScanningActive()
        {
            lock (DLPDbContext.Instance.DbLock)
            {
                // All scans are loaded into memory, then filtered to those not Done that target
                // this host's Id.
                var liveScans = DLPDbContext.Instance.Scans.ToList().Where(s => s.State != Scan.States.Done);
              return liveScans.Any(s => s.Targets.Any(t => t.HostId == Id));
            }
        }

        public void RefreshSharesForSelectedHost()
        {
            Host hostItem = this;
            Boolean isBusy;

            // isBusy records the scan check. When it is true, the profiling check is skipped by
            // short-circuit, and the title names whichever condition held.
            if ((isBusy = hostItem.IsScanningActive()) || hostItem.IsProfilingActive())
            {
                MessageDialog dlg = new MessageDialog
                {
                    Title = isBusy ? "Host is being scanned" : "Host is being profiled",
                    Kind = MessageDialog.DialogKind.dkOK,
                    Prompt = "Can't refresh shares",
                };

                dlg.ShowDialog();
                return;
            }

            // Filled by OnShareFound and handed as a whole to UpdateShares when the server
            // finishes.
            List<DLPConsoleWPF.Core.Share> shares = new List<DLPConsoleWPF.Core.Share>();
            _scanner = new NetworkScanner();
            _scanner.OnServerFinished += delegate(string server, HostStates hostState, string error)
            {
                // The host is looked up by server name in the all-hosts group rather than taken
                // from this instance.
                Host host = DLPNetworkModel.Instance.AllHostsGroup.Hosts.FirstOrDefault(h => h.Name == server) as Host;
                if (host != null)
                {
                  logger.Debug("#CRITICAL UI SLOWDOWN 4# OnServerFinished()=> host = {0}, state = {1}", host.Name, error ?? "");
                    host.HostState = hostState;
                    // If nothing was collected and the reported state is offline or access denied,
                    // UpdateShares keeps the existing shares.
                    host.UpdateShares(shares);
                    // Close goes through the dialog's Dispatcher, so it runs on the thread that
                    // owns the dialog.
                    _refreshSharesForSelectedHostDialog.Dispatcher.Invoke(new Action(_refreshSharesForSelectedHostDialog.Close));
                }
            };

            _scanner.OnShareFound += delegate(string server, DLP.Network.ShareEnumerator.Share share)
            {
                Host host = DLPNetworkModel.Instance.AllHostsGroup.Hosts.FirstOrDefault(h => h.Name == server) as Host;
                if (host != null)
                {
                    RiskSeverity secRisk = SecurityRiskCalculation.CalculateSecurityRisk(share.NetName, share.ShareSD, share.ShareSDResolved, share.ObjectSD, share.ObjectSDResolved, share.ShareType);
                    var sh = new DLPConsoleWPF.Core.Share()
                    {
                        Name = share.NetName,
                        AccessRisk = (int)secRisk,
                        IsAdministrative = share.ShareType == ShareType.Special,                     
                        Host = host
                        
                    };
                    shares.Add(sh);
                }
            };

            // The dialog is created before the scan starts: the finish callback closes it through
            // the field.
            _refreshSharesForSelectedHostDialog = new MessageDialog
            {
                MinWidth = 300,
                Title = string.Format("Refreshing shares for host: {0}", hostItem.Name),
                Kind = MessageDialog.DialogKind.dkCancel,
                ContentControl = new Spinner
                {
                    IsAnimated = true,
                    Margin = new Thickness(10, 0, 0, 0)
                },
                OnCancel = CancelRefreshSharesForSelectedHost
            };
            // Scales the spinner three times in both directions.
            _refreshSharesForSelectedHostDialog.ContentControl.RenderTransform = new ScaleTransform(3, 3);
            // The scan starts before ShowDialog, which blocks until the finish callback or Cancel
            // closes the dialog.
            _scanner.InvestigateSingleServer(hostItem.GetUser(), hostItem.GetPassword(), hostItem.Name);
            _refreshSharesForSelectedHostDialog.ShowDialog();
        }
    }
}

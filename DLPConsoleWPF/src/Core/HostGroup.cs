/*
 * Stores a host group, a named set of hosts with its own scan credentials and scan mode, in the
 * HostGroup table. It works out the credentials and mode that a scan of its hosts uses, falling
 * back to DLPNetworkModel's all hosts group and then to the application settings.
 * RefreshSharesForSelectedGroup enumerates the shares of every host in the group again:
 * NetworkScanner callbacks gather shares per host name in _refreshSharesProgress, one
 * investigation starts per host, and a modal dialog shows progress until every host has reported
 * finished. Transaction wraps a block of model changes between the network model's before and
 * after notifications.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Windows;
using DLP;
using DLP.Network.ShareEnumerator;
using DLPConsoleWPF.Core.Network;
using DLPConsoleWPF.Dialogs;
using DLPCommon;

namespace DLPConsoleWPF.Core
{
    /// <summary>
    /// Login and ScanPassword are stored in the ScanUser and ScanPassword columns; Password, the
    /// event and the refresh state are not stored.
    /// </summary>
    [Table("HostGroup")]
    public class HostGroup
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Progress of one host during a share refresh: whether the scanner has reported it
        /// finished, and the shares found for it so far.
        /// </summary>
        class RefreshSharesObj
        {
            public bool IsFinished { get; set; }
            public List<Share> Shares { get; set; }
        }

        /// <summary>
        /// Raised by Rename only after the new name has been saved.
        /// </summary>
        public event OnGroupNameChanged OnGroupNameChanged;

        public HostGroup(string groupName) : this()
        {
            Name = groupName;
        }

        /// <summary>
        /// Filled by Entity Framework through the HostGroupHost join table, which DLPDbContext maps
        /// as a many-to-many link with Host.HostGroups; the property has no setter, so callers
        /// change the contents of this list rather than replacing it.
        /// </summary>
        private readonly List<Host> _hosts = new List<Host>();

        /// <summary>
        /// Each new group gets a fresh Guid key and starts with the SmbWin32 scan mode; the
        /// constructor that takes a name sets these values first through this one.
        /// </summary>
        public HostGroup()
        {
            Id = Guid.NewGuid();
            ScanMode = (long) CredentialScanMode.SmbWin32;
            IsDefaultScanCredentials = 1;
        }

        public virtual List<Host> Hosts
        {
            get { return _hosts; }
        }

        public Guid Id { get; set; }
        public string Name { get; set; }

        [Column("ScanUser")]
        public string Login { get; set; }

        /// <summary>
        /// Holds the value exactly as stored in the ScanPassword column; ScanPassword reads and
        /// writes it unchanged, and Password goes through DLPCrypter.
        /// </summary>
        private string password;

        [Column("ScanPassword")]
        public virtual string ScanPassword {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// Not mapped: it reads and writes the same field as ScanPassword, decrypting on get and
        /// encrypting on set, so assigning here changes what the ScanPassword column will save.
        /// </summary>
        [NotMapped]
        public string Password
        {
            get { return DLPCrypter.TryDecrypt(password); }
            set { password = DLPCrypter.Encrypt(value); }
        }

        /// <summary>
        /// Holds a CredentialScanMode value; GlobalScanMode means the all hosts group's mode
        /// applies (see GetScanMode).
        /// </summary>
        public long ScanMode { get; set; }
        /// <summary>
        /// Compared with HostGroupStateIsDefaultScanCredentials.UseDefaultCredentials by GetUser
        /// and GetPassword to decide whether Login and Password apply.
        /// </summary>
        public long IsDefaultScanCredentials { get; set; }

        public long IsAssessShareRisk { get; set; }
        public long IsProfileShareContent { get; set; }

        /// <summary>
        /// Sets the Name property of this class and calls the OnGroupNameChanged event
        /// </summary>
        /// <param name="input">The new name for the host group</param>
        public void Rename(string input)
        {
            // Setting the same name does nothing: no save and no event.
            if (Name != input)
            {
                Name = input;
                // SaveChanges on the shared context saves every pending change, not only this
                // name, and follows its CriteriaHandlingMode for edited patterns. If it throws,
                // Name keeps the new value in memory and the event is not raised.
                lock (DLPDbContext.Instance.DbLock)
                {
                    DLPDbContext.Instance.SaveChanges();
                }
                if (OnGroupNameChanged != null)
                {
                    OnGroupNameChanged();
                }
            }
        }

        /// <summary>
        /// Get the user for this host group, either it's used the host groups credentials or that of the all host group.
        /// </summary>
        /// <returns>a username</returns>
        public string GetUser()
        {
            // Resolution order, for example: a group using default credentials, while the all
            // hosts group has its own, returns the all hosts group's Login; if the all hosts group
            // also uses defaults, or this is the all hosts group, the DefaultLogin setting is
            // returned.
            if (this.IsDefaultScanCredentials == (long)HostGroupStateIsDefaultScanCredentials.UseDefaultCredentials)
            {
                if(this == DLPNetworkModel.Instance.AllHostsGroup)
                {
                    return DLPConsoleWPF.Properties.Settings.Default.DefaultLogin;
                }
                else
                {
                    if(DLPNetworkModel.Instance.AllHostsGroup.IsDefaultScanCredentials == (long)HostGroupStateIsDefaultScanCredentials.UseDefaultCredentials)
                    {
                        return DLPConsoleWPF.Properties.Settings.Default.DefaultLogin;
                    }
                    else
                    {
                        return DLPNetworkModel.Instance.AllHostsGroup.Login;
                    }
                }
            }
            else
            {
                return this.Login;
            }
        }

        /// <summary>
        /// Follows the same resolution as GetUser, so the user and the password always come from
        /// the same source; the settings password is stored encrypted and is decrypted here.
        /// </summary>
        public string GetPassword()
        {
            if (this.IsDefaultScanCredentials == (long)HostGroupStateIsDefaultScanCredentials.UseDefaultCredentials)
            {
                if (this == DLPNetworkModel.Instance.AllHostsGroup)
                {
                    return DLPCrypter.TryDecrypt(DLPConsoleWPF.Properties.Settings.Default.DefaultPassword);
                }
                else
                {
                    if (DLPNetworkModel.Instance.AllHostsGroup.IsDefaultScanCredentials == (long)HostGroupStateIsDefaultScanCredentials.UseDefaultCredentials)
                    {
                        return DLPCrypter.TryDecrypt(DLPConsoleWPF.Properties.Settings.Default.DefaultPassword);
                    }
                    else
                    {
                        return DLPNetworkModel.Instance.AllHostsGroup.Password;
                    }
                }
            }
            else
            {
                return this.Password;
            }
        }

        public long GetScanMode()
        {
            // Any mode but GlobalScanMode is this group's own choice; GlobalScanMode takes the all
            // hosts group's mode instead.
            if (this.ScanMode != (long)CredentialScanMode.GlobalScanMode)
            {
                return this.ScanMode;
            }
            else
            {
                return DLPNetworkModel.Instance.AllHostsGroup.ScanMode;
            }
        }

        /// <summary>
        /// Gets the default scan mode if there is no scan mode specified for this host.
        /// </summary>
        /// <param name="inheritedFrom">The host group from which the default is inherited (null if not the all hosts group)</param>
        /// <returns>The scan mode specified by the all hosts group or the registry if the all hosts group is being returned.</returns>
        public long GetDefaultScanMode(out HostGroup inheritedFrom)
        {
            // The result is the all hosts group's mode in every case; only inheritedFrom differs,
            // staying null when this group is the all hosts group.
            inheritedFrom = null;
            if (this != DLPNetworkModel.Instance.AllHostsGroup)
            {
                inheritedFrom = DLPNetworkModel.Instance.AllHostsGroup;
            }
            return DLPNetworkModel.Instance.AllHostsGroup.ScanMode;
        }
        #region refresh shares for host group

        /// <summary>
        /// Set only while a refresh is running; nulling it is the signal for the start loop to
        /// stop.
        /// </summary>
        private NetworkScanner _scanner;
        private MessageDialog _refreshSharesForSelectedGroupDialog;
        /// <summary>
        /// Keyed by host name, with one entry per host of this group, added by the start loop; both
        /// scanner callbacks read it on the dialog's dispatcher.
        /// </summary>
        private Dictionary<string, RefreshSharesObj> _refreshSharesProgress;

        /// <summary>
        /// Clears the found and finished handlers and nulls _scanner. The start loop in
        /// RefreshSharesForSelectedGroup checks for null and stops starting further hosts.
        /// </summary>
        private void CancelRefreshSharesForSelectedGroup()
        {
            // The handlers are removed before the field is nulled, so callbacks arriving later
            // from this scanner no longer touch the dialog or the progress map.
            if (_scanner != null)
            {
                _scanner.OnServerFound = null;
                _scanner.OnShareFound = null;
                _scanner.OnServerFinished = null;
                _scanner = null;
            }
        }

        public void RefreshSharesForSelectedGroup()
        {
            // An empty group returns without showing a dialog.
            if (Hosts.Count < 1)
            {
                return;
            }

            // One busy host is enough to refuse the whole refresh. Only the first busy host found
            // is reported, and no scanner is created.
            foreach (var h in Hosts)
            {
                var isScanningActive = h.IsScanningActive();
                if (isScanningActive || h.IsProfilingActive())
                {
                    var dialog = new MessageDialog()
                                     {
                                         Title = isScanningActive
                                                    ? "Host inside group is being scanned"
                                                    : "Host inside group is being profiled",
                                         Kind = MessageDialog.DialogKind.dkOK,
                                         Prompt = "Can't refresh shares"
                                     };
                    dialog.ShowDialog();
                    return;
                }
            }

            _refreshSharesProgress = new Dictionary<string, RefreshSharesObj>();

            _scanner = new NetworkScanner();

            // The handlers are attached before any server is investigated, so no report is missed.
            _scanner.OnServerFinished += delegate(string server, HostStates hostState, string error)
                                             {
                                                 // The host is looked up by name among all hosts, not
                                                 // only this group's; unknown names are ignored.
                                                 var curHost = DLPNetworkModel.Instance.AllHostsGroup.Hosts.
                                                     FirstOrDefault(h => h.Name == server);
                                                 if (curHost == null)
                                                 {
                                                     return;
                                                 }

                                                 logger.Debug("#CRITICAL UI SLOWDOWN 5# OnServerFinished()=> host = {0}, error = {1}", curHost.Name, (error == null) ? "" : error);

                                                 // Set on the scanner's calling thread; the rest runs
                                                 // on the dialog's thread through Dispatcher.Invoke.
                                                 curHost.HostState = hostState;

                                                 _refreshSharesForSelectedGroupDialog.Dispatcher.Invoke(
                                                     new Action<Host>(
                                                         h =>
                                                             {
                                                                 _refreshSharesProgress[h.Name].IsFinished = true;

                                                                 // Hands UpdateShares the complete list gathered by
                                                                 // OnShareFound for this host.
                                                                 h.UpdateShares((_refreshSharesProgress[h.Name].Shares));     //#CRITICAL

                                                                 _refreshSharesForSelectedGroupDialog.Title =
                                                                     string.Format(
                                                                         "Hosts finished: {0}/{1}",
                                                                         _refreshSharesProgress.Values.Count(
                                                                             o => o.IsFinished),
                                                                         _refreshSharesProgress.Count);

                                                                 // Closing when no entry is unfinished ends the
                                                                 // ShowDialog call at the end of
                                                                 // RefreshSharesForSelectedGroup. For example, with
                                                                 // three hosts the title moves through 1/3 and 2/3,
                                                                 // and the dialog closes on the third report.
                                                                 if (
                                                                   !(
                                                                     _refreshSharesProgress.Values.Any(
                                                                         o => !o.IsFinished)))
                                                                 {
                                                                     _refreshSharesForSelectedGroupDialog.Close();
                                                                 }
                                                             }), curHost);
                                             };

            _scanner.OnShareFound += delegate(string server, DLP.Network.ShareEnumerator.Share share)
                                         {
                                             var curHost = DLPNetworkModel.Instance.AllHostsGroup.Hosts.
                                                 FirstOrDefault(h => h.Name == server);
                                             if (curHost == null)
                                             {
                                                 return;
                                             }

                                             // The risk level comes from the share's and its
                                             // object's security descriptors, both raw and
                                             // resolved, and from its share type; it is stored as
                                             // an int on the Share.
                                             var accessRisk =
                                                 EffectiveRights.SecurityRiskCalculation.
                                                     CalculateSecurityRisk(share.NetName,
                                                                           share.ShareSD, share.ShareSDResolved,
                                                                           share.ObjectSD,share.ObjectSDResolved, share.ShareType);

                                             var newShareModel = new Share
                                                                     {
                                                                         Name =
                                                                             share.
                                                                             NetName,
                                                                         AccessRisk =
                                                                             (int)
                                                                             accessRisk,
                                                                         IsAdministrative =
                                                                             share.
                                                                             ShareType ==
                                                                             ShareType.
                                                                                 Special,
                                                                         Host =
                                                                             curHost
                                                                     };

                                             // The share is added to the host's list on the
                                             // dialog's dispatcher, the same thread that reads the
                                             // list when the host finishes, so the list is never
                                             // used from two threads at once.
                                             _refreshSharesForSelectedGroupDialog.Dispatcher.Invoke(
                                                 new Action<Share>(s => _refreshSharesProgress[s.Host.Name].Shares.Add(s)), newShareModel);
                                         };



            // Created before the start loop, since the callbacks use its Dispatcher. The title
            // here reads 0/0 because the map is still empty; OnServerFinished rewrites it. Cancel
            // stops further starts through CancelRefreshSharesForSelectedGroup.
            _refreshSharesForSelectedGroupDialog = new MessageDialog
                                                              {
                                                                  MinWidth = 300,
                                                                  Title =
                                                                      string.Format(
                                                                          "Hosts finished: {0}/{1}",
                                                                          _refreshSharesProgress.Values.Count(
                                                                              o => o.IsFinished),
                                                                          _refreshSharesProgress.Count),
                                                                  Kind = MessageDialog.DialogKind.dkCancel,
                                                                  ContentControl =
                                                                      new Spinner
                                                                          {
                                                                              IsAnimated = true,
                                                                              Margin =
                                                                                  new Thickness
                                                                                      (10, 0, 0, 0)
                                                                          },
                                                                  OnCancel = () =>
                                                                                 {
                                                                                     CancelRefreshSharesForSelectedGroup
                                                                                         ();
                                                                                 }
                                                              };

            // Each host's entry is added before its investigation starts. Two hosts with the same
            // name make Dictionary.Add throw an ArgumentException.
            foreach (var host in Hosts)
            {
                _refreshSharesProgress.Add(host.Name,
                                           new RefreshSharesObj
                                               {
                                                   IsFinished = false,
                                                   Shares =
                                                       new List<Share>
                                                           ()
                                               });

                // Checked both before and after each start, so a cancel stops any further hosts
                // from being started.
                if (_scanner == null)
                {
                    break;
                }

                // Each host is scanned with the credentials that GetUser and GetPassword resolve
                // for it.
                _scanner.InvestigateSingleServer(host.GetUser(), host.GetPassword(), host.Name);

                if (_scanner == null)
                {
                    break;
                }
            }

            // Enlarges the spinner threefold; ShowDialog is modal and returns when the last host
            // finishes or the dialog is closed.
            _refreshSharesForSelectedGroupDialog.ContentControl.RenderTransform =
                new System.Windows.Media.ScaleTransform(3, 3);
            _refreshSharesForSelectedGroupDialog.ShowDialog();
        }

        #endregion
    }

    /// <summary>
    ///     Class to control database transactions, syncing object tree and raising events
    /// </summary>
    public class Transaction : IDisposable
    {
        /// <summary>
        /// Meant for a using block: construction sends the before notification, and Dispose sends
        /// the matching after notification.
        /// </summary>
        private readonly DLPNetworkModel _model;

        public Transaction(DLPNetworkModel model)
        {
            _model = model;
            _model.NotifyOnBeforeTransaction();
        }


        public void Dispose()
        {
            _model.NotifyOnAfterTransaction();
        }
    }
}

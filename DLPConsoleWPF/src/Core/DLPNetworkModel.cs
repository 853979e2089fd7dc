/*
 * Keeps an in-memory list of host groups, including a built-in All Hosts group, in step with
 * DLPDbContext, and reports changes through events raised on the dispatcher thread. Initialize
 * must run before Load: it finds or creates the All Hosts group, and Load adds only the other
 * stored groups before merging groups and hosts read from HostCache. AddGroup, RemoveGroup,
 * AddOrUpdateHost and RemoveHost end up under DbLock, change the list, save the context and then
 * call a Notify method, so handlers see saved data. Adding a host to any other group also puts it
 * in All Hosts, and RemoveHost deletes a host row only once the host has left All Hosts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace DLPConsoleWPF.Core
{
    public class DLPNetworkModel : DispatcherObject
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        #region Events

        public event OnHostAddedToGroupHandler OnHostAddedToGroup;
        public event OnHostUpdatedHandler OnHostUpdated;
        public event OnHostRemovedFromGroupHandler OnHostRemovedFromGroup;

        public event OnGroupAddedHandler OnGroupAdded;
        public event OnGroupRemovedHandler OnGroupRemoved;

        public event OnBeginTransactionHandler OnBeginTransaction;
        public event OnEndTransactionHandler OnEndTransaction;

        public event OnGroupUpdatedHandler OnGroupUpdated;

        /// <summary>
        /// Handlers get the old and the requested state but not the host whose state changed.
        /// </summary>
        public event OnHostStateChangedHandler OnHostStateChanged;


        public event OnHostChangedHandler OnHostChanged;
        public event OnGroupChangedHandler OnGroupChanged;

        #endregion

        #region Delegates

        public delegate void OnHostAddedToGroupHandler(HostGroup group, Host host);

        public delegate void OnHostUpdatedHandler(Host host);

        public delegate void OnHostRemovedFromGroupHandler(HostGroup group, Host host);

        public delegate void OnGroupAddedHandler(HostGroup group);

        public delegate void OnGroupRemovedHandler(HostGroup group);

        public delegate void OnBeginTransactionHandler();

        public delegate void OnEndTransactionHandler();

        public delegate void OnGroupUpdatedHandler(HostGroup group);

        public delegate void OnHostStateChangedHandler(HostStates oldHostState, HostStates newHostState);

        public delegate void OnHostChangedHandler(Host host);

        public delegate void OnGroupChangedHandler(HostGroup group);

        #endregion

        private readonly List<HostGroup> _hostGroups = new List<HostGroup>();
        /// <summary>
        /// The fixed Guid lets Initialize find this group again in the database on later runs. The
        /// field is not readonly because Initialize swaps in the stored instance when one exists.
        /// </summary>
        private HostGroup _allHostsGroup = new HostGroup("All Hosts")
                                               {
                                                   Id = new Guid("A2F50C5D-B417-4122-8A3F-895761FEAAC0"),
                                                   ScanMode = 0,
                                                   IsDefaultScanCredentials = 0
                                               };

        /// <summary>
        /// Built the first time the type is used; as a DispatcherObject the instance keeps the
        /// dispatcher of the thread that built it, and every Notify method marshals to that
        /// dispatcher.
        /// </summary>
        private static readonly DLPNetworkModel _instance = new DLPNetworkModel();

        private DLPNetworkModel()
        {
        }

        public static DLPNetworkModel Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Looks the group up by its fixed Id, not by name. If it is missing, the in-code instance
        /// is added to the list and to the context and saved. Otherwise the stored instance
        /// replaces the field, so AllHostsGroup and the list hold the same object that the context
        /// tracks.
        /// </summary>
        public void Initialize()
        {
            var savedHostGroup =
                DLPDbContext.Instance.HostGroups.FirstOrDefault(g => g.Id == _allHostsGroup.Id);
            if (savedHostGroup == null)
            {
                _hostGroups.Add(_allHostsGroup);
                DLPDbContext.Instance.HostGroups.Add(_allHostsGroup);
                DLPDbContext.Instance.SaveChanges();
            }
            else
            {
                _allHostsGroup = savedHostGroup;
                _hostGroups.Add(savedHostGroup);
            }
        }

        public List<HostGroup> HostGroups
        {
            get { return _hostGroups; }
        }

        public HostGroup AllHostsGroup
        {
            get { return _allHostsGroup; }
        }

        /// <summary>
        /// Each Notify method runs its handlers directly on the dispatcher thread and otherwise
        /// blocks in Dispatcher.Invoke until they finish there. A caller on another thread that
        /// holds DbLock keeps holding it while the UI handlers run; host added and host updated,
        /// which a host added under DbLock raises, are queued with BeginInvoke instead, so that
        /// caller does not wait for a UI thread that may be waiting for DbLock.
        /// </summary>
        public void NotifyHostUpdated(Host host)
        {
            if (OnHostUpdated != null)
            {
                if (Dispatcher.CheckAccess())
                    OnHostUpdated(host);
                else
                    Dispatcher.BeginInvoke(OnHostUpdated, host);
            }
        }

        public void NotifyGroupUpdated(HostGroup group)
        {
            if (OnGroupUpdated != null)
            {
                if (Dispatcher.CheckAccess())
                    OnGroupUpdated(group);
                else
                    Dispatcher.Invoke(OnGroupUpdated, group);
            }
        }

        public void NotifyGroupAdded(HostGroup group)
        {
            if (OnGroupAdded != null)
            {
                if (Dispatcher.CheckAccess())
                    OnGroupAdded(group);
                else
                    Dispatcher.Invoke(OnGroupAdded, group);
            }
        }

        public void NotifyGroupRemoved(HostGroup group)
        {
            if (OnGroupRemoved != null)
            {
                if (Dispatcher.CheckAccess())
                    OnGroupRemoved(group);
                else
                    Dispatcher.Invoke(OnGroupRemoved, group);
            }            
        }

        /// <summary>
        /// Called by AddHostToGroupInternal, which holds DbLock, and by Load. Off the dispatcher
        /// thread it only queues the handlers, so by the time they run the group may already have
        /// changed again.
        /// </summary>
        public void NotifyHostAddedToGroup(HostGroup group, Host host)
        {
            if (OnHostAddedToGroup != null)
            {
                if (Dispatcher.CheckAccess())
                    OnHostAddedToGroup(group, host);
                else
                    Dispatcher.BeginInvoke(OnHostAddedToGroup, group, host);
            }            
        }

        public void NotifyHostRemovedFromGroup(HostGroup group, Host host)
        {
            if (OnHostRemovedFromGroup != null)
            {
                if (Dispatcher.CheckAccess())
                    OnHostRemovedFromGroup(group, host);
                else
                    Dispatcher.Invoke(OnHostRemovedFromGroup, group, host);
            }
        }

        public void NotifyHostChanged(Host host)
        {
            if (OnHostChanged != null)
            {
                if (Dispatcher.CheckAccess())
                    OnHostChanged(host);
                else
                    Dispatcher.Invoke(OnHostChanged, host);
            }
        }

        public void NotifyGroupChanged(HostGroup group)
        {
            if (OnGroupChanged != null)
            {
                if (Dispatcher.CheckAccess())
                    OnGroupChanged(group);
                else
                    Dispatcher.Invoke(OnGroupChanged, group);
            }
        }

        public void NotifyOnBeforeTransaction()
        {
            if (OnBeginTransaction != null)
            {
                if (Dispatcher.CheckAccess())
                    OnBeginTransaction();
                else
                    Dispatcher.Invoke(OnBeginTransaction);
            }           
        }

        public void NotifyOnAfterTransaction()
        {
            if (OnEndTransaction != null)
            {
                if (Dispatcher.CheckAccess())
                    OnEndTransaction();
                else
                    Dispatcher.Invoke(OnEndTransaction);
            }            
        }

        public void NotifyHostStateChanged(HostStates oldHostState, HostStates newHostState)
        {
            if (OnHostStateChanged != null)
            {
                if (Dispatcher.CheckAccess())
                    OnHostStateChanged(oldHostState, newHostState);
                else
                    Dispatcher.Invoke(OnHostStateChanged, oldHostState, newHostState);
            }            
        }

        /// <summary>
        /// Passes this model to the new Transaction; NotifyOnBeforeTransaction and
        /// NotifyOnAfterTransaction raise the matching begin and end events.
        /// </summary>
        public Transaction Transaction()
        {
            return new Transaction(this);
        }

        /// <summary>
        /// Does nothing when the state is unchanged, so repeated reports raise no event. The old
        /// state is read before the set, and the event carries the requested state. This path takes
        /// no DbLock.
        /// </summary>
        public void UpdateHostState(Host host, HostStates state)
        {
            if (host.HostState != state)
            {
                logger.Debug("#CRITICAL UI SLOWDOWN 1# UpdateHostState()=> host = {0}, state = {1}", host.Name, state);
                var oldHostState = host.HostState;
                host.SetHostStateWithAdditionalCheck(state);
                NotifyHostStateChanged(oldHostState, state);
            }
        }

        /// <summary>
        /// Matches names case-insensitively under the current culture and returns null when no
        /// group matches. A null name throws, because Equals is called on it.
        /// </summary>
        public HostGroup GetGroup(string name)
        {
            return _hostGroups.FirstOrDefault(x =>
                                          name.Equals(x.Name, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Case-insensitive lookup under DbLock: asking for "finance" when "Finance" exists returns
        /// the existing group's Id and creates nothing.
        /// </summary>
        public Guid AddGroup(string name)
        {
            lock (DLPDbContext.Instance.DbLock)
            {
                var hostGroup = _hostGroups.Find(g => g.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase));
                if (hostGroup == null)
                {
                    hostGroup = new HostGroup(name);
                    AddGroupInternal(hostGroup);
                }

                return hostGroup.Id;
            }
        }

        /// <summary>
        /// With deleteHosts set, each host of the group is first removed by name from every other
        /// group, All Hosts included. Then the group itself is removed.
        /// </summary>
        public void RemoveGroup(Guid groupId, bool deleteHosts)
        {
            lock (DLPDbContext.Instance.DbLock)
            {
                var group = _hostGroups.Find(g => g.Id == groupId);
                if (group != null)
                {
                    if (deleteHosts)
                    {
                        foreach (var host in group.Hosts)
                        {
                            foreach (var g in _hostGroups)
                            {
                                // Skipping the group being removed keeps its own Hosts list
                                // unchanged while that list is being enumerated; removing from it
                                // here would make the foreach throw.
                                if (g.Id != groupId)
                                {
                                    RemoveHostInternal(g, host);
                                }
                            }
                        }
                    }
                    RemoveGroupInternal(group);
                }
            }
        }

        /// <summary>
        /// Only hosts already in All Hosts can be attached this way; an unknown host name is
        /// ignored without error.
        /// </summary>
        public void AddOrUpdateHost(string groupName, string host)
        {
            var foundHost = _allHostsGroup.Hosts.FirstOrDefault(x =>
                                                                x.Name.Equals(host, StringComparison.CurrentCultureIgnoreCase));
            if (foundHost != null)
                AddOrUpdateHost(groupName, foundHost);
        }

        /// <summary>
        /// groupName must name an existing group: GetGroup returns null otherwise, and reading Id
        /// from it throws.
        /// </summary>
        public void AddOrUpdateHost(string groupName, Host host)
        {
            AddOrUpdateHost(GetGroup(groupName).Id, host);
        }

        public void AddOrUpdateHost(Guid groupId, string host)
        {
            var foundHost = _allHostsGroup.Hosts.FirstOrDefault(x =>
                                                                x.Name.Equals(host, StringComparison.CurrentCultureIgnoreCase));
            if (foundHost != null)
                AddOrUpdateHost(groupId, foundHost);
        }

        /// <summary>
        /// An unknown group Id is ignored. If the group already has a host with the same name,
        /// ignoring case, only state and shares are copied onto that host and the passed object is
        /// not added.
        /// </summary>
        public void AddOrUpdateHost(Guid groupId, Host host)
        {
            lock (DLPDbContext.Instance.DbLock)
            {
                var group = _hostGroups.Find(g => g.Id == groupId);
                if (group != null)
                {
                    var existingHost = group.Hosts.Find(h => h.Name.Equals(host.Name, StringComparison.CurrentCultureIgnoreCase));
                    if (existingHost != null)
                    {
                        UpdateHostInternal(existingHost, host);
                    }
                    else
                    {
                        AddHostToGroupInternal(group, host);
                    }
                }
            }
        }

        public void RemoveHost(string host)
        {
            lock (DLPDbContext.Instance.DbLock)
            {
                // Removes by name from every group, All Hosts included, but never deletes the host
                // from DLPDbContext.Hosts.
                HostGroups.ForEach(g => RemoveHostInternal(g, host));
            }
        }

        /// <summary>
        /// groupId null means every group, All Hosts included; otherwise only that group. Groups
        /// are matched by name, but the later check on All Hosts matches by Id.
        /// </summary>
        public void RemoveHost(Guid? groupId, Host host)
        {
            if (host == null)
            {
                return;
            }

            lock (DLPDbContext.Instance.DbLock)
            {
                if (!groupId.HasValue)
                {
                    HostGroups.ForEach(g => RemoveHostInternal(g, host));
                }
                else
                {
                    var group = HostGroups.Find(g => g.Id == groupId);
                    if (group != null)
                    {
                        RemoveHostInternal(group, host);
                    }
                }

                // The host row is deleted only when All Hosts no longer holds the host. Removing
                // it from "Finance" alone keeps the row; passing a null groupId drops it from All
                // Hosts too, so the row is deleted.
                var existingHost = AllHostsGroup.Hosts.FirstOrDefault(h => h.Id == host.Id);
                if (existingHost == null)
                {
                    DLPDbContext.Instance.Hosts.Remove(host);
                    DLPDbContext.Instance.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Callers hold DbLock. For any group other than All Hosts, the host is first put into All
        /// Hosts or merged into the same-named host there. Example: adding a new "srv1" to
        /// "Finance" when All Hosts holds "SRV1" updates SRV1's state and shares, and SRV1, not the
        /// new object, is then linked to Finance. Both groups therefore share one Host instance.
        /// </summary>
        private void AddHostToGroupInternal(HostGroup group, Host host)
        {
            if (group != AllHostsGroup)
            {
                var existingHostInAll = AllHostsGroup.Hosts.Find(h => h.Name.Equals(host.Name, StringComparison.CurrentCultureIgnoreCase));
                if (existingHostInAll == null)
                {
                    AllHostsGroup.Hosts.Add(host);
                    NotifyHostAddedToGroup(AllHostsGroup, host);
                }
                else
                {
                    UpdateHostInternal(existingHostInAll, host);
                    host = existingHostInAll;
                }
            }

            // Links both sides of the host-group relation before the single save. The All Hosts
            // notification above is raised before this save.
            host.HostGroups.Add(group);
            group.Hosts.Add(host);
            DLPDbContext.Instance.SaveChanges();
            NotifyHostAddedToGroup(group, host);
        }

        /// <summary>
        /// Copies only the host state and shares; the name and other fields of the existing host
        /// stay as they were.
        /// </summary>
        private void UpdateHostInternal(Host existingHost, Host host)
        {
            logger.Debug("#CRITICAL UI SLOWDOWN 2# UpdateHostInternal()=> host = {0}, state = {1}", existingHost.Name, host.HostState);
            existingHost.SetHostStateWithAdditionalCheck(host.HostState);
            existingHost.UpdateShares(host.Shares);
        }

        /// <summary>
        /// Removes only the first name match from this group's list, then saves and notifies per
        /// removal; a group without the host is left unchanged and raises no event.
        /// </summary>
        private void RemoveHostInternal(HostGroup group, string host)
        {
            var h = group.Hosts.Find(
                                 delegate(Host xhost)
                                 {
                                     return
                                         xhost.Name.Equals(host, StringComparison.CurrentCultureIgnoreCase);
                                 });
            if (h != null)
            {
                group.Hosts.Remove(h);
                DLPDbContext.Instance.SaveChanges();
                NotifyHostRemovedFromGroup(group, h);
            }
        }

        private void RemoveHostInternal(HostGroup group, Host host)
        {
            RemoveHostInternal(group, host.Name);
        }

        /// <summary>
        /// Order is list, then context, then save, then event, so handlers find the group both in
        /// HostGroups and in the database.
        /// </summary>
        private void AddGroupInternal(HostGroup hostGroup)
        {
            _hostGroups.Add(hostGroup);
            DLPDbContext.Instance.HostGroups.Add(hostGroup);
            DLPDbContext.Instance.SaveChanges();
            NotifyGroupAdded(hostGroup);

        }

        private void RemoveGroupInternal(HostGroup hostGroup)
        {
            _hostGroups.Remove(hostGroup);
            DLPDbContext.Instance.HostGroups.Remove(hostGroup);
            DLPDbContext.Instance.SaveChanges();
            NotifyGroupRemoved(hostGroup);
        }

        /// <summary>
        /// The All Hosts group is not added again, since Initialize already put it in the list, but
        /// its hosts are still announced. Each share's profile is loaded before its host is
        /// announced.
        /// </summary>
        public void Load()
        {
            foreach (var group in DLPDbContext.Instance.HostGroups)
            {
                if (group.Id != _allHostsGroup.Id)
                {
                    HostGroups.Add(group);
                    NotifyGroupAdded(group);
                }
                foreach (var host in group.Hosts)
                {
                    foreach (var share in host.Shares)
                    {
                        share.LoadProfile();
                    }
                    NotifyHostAddedToGroup(group, host);
                }
            }

            // Cached groups are matched to local ones by name, ignoring case, and a missing group
            // is created through AddGroup. Only cached hosts whose name is not already in the
            // local group are added; existing hosts are not updated from the cache.
            var cachedGroups = HostCache.Instance.Load();
            foreach (var group in cachedGroups)
            {
                var localGroup = _hostGroups.Find(g => g.Name.Equals(group.Name, StringComparison.CurrentCultureIgnoreCase));
                if (localGroup == null)
                {
                    var newGroupId = AddGroup(group.Name);
                    localGroup = _hostGroups.Find(g => g.Id == newGroupId);
                }
                var guid = localGroup.Id;

                foreach (var host in group.Hosts)
                {
                    var savedHost =
                        localGroup.Hosts.Find(h => h.Name.Equals(host.Name, StringComparison.CurrentCultureIgnoreCase));
                    if (savedHost == null)
                    {
                        // A fresh Id goes to each new host and each of its shares, and each
                        // share's Host is pointed back at this host before AddOrUpdateHost adds it
                        // to the group and, if the name is new there, to All Hosts.
                        host.Id = Guid.NewGuid();
                        foreach (var share in host.Shares)
                        {
                            share.Host = host;
                            share.Id = Guid.NewGuid();
                        }
                        AddOrUpdateHost(guid, host);
                    }
                }
            }
        }

    }
}

/*
 * Scans Windows hosts for network shares and reports progress through settable delegate callbacks.
 * Investigate gives a ServerEnumerator the ServerFound callback, while InvestigateSingleServer
 * calls ServerFound directly. ServerFound starts one task per host, which resolves the host's
 * name, domain and IP address (cached, DNS first, then NetWkstaGetInfo), lists its shares while
 * impersonating the stored credentials, and reports a HostStates value. OnNetworkInvestigated
 * fires only when the running-task counter reaches zero and the _serversScanned flag has been set.
 * StopScan cancels one token that all tasks share, and WaitForScanTasks drains the bag of started
 * tasks.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

using System.Management;

using DLP.Network.ShareEnumerator;
using NLog;



namespace DLPConsoleWPF.Core.Network
{
    public class NetworkScanner
    {
        public delegate void OnDomainFoundHandler(string domain);

        public delegate void OnNetworkInvestigatedHandler();

        /// <summary>
        /// error is null, "Offline" or "Access Denied", taken from the share collection status.
        /// </summary>
        public delegate void OnServerFinishedHandler(string server, HostStates hostState, string error);

        public delegate void OnServerFoundHandler(string server, string domain, string ip);

        public delegate void OnServersInvestigatedHandler();

        public delegate void OnShareFoundHandler(string server, DLP.Network.ShareEnumerator.Share share);

        /// <summary>
        /// Each callback is null-checked before it is invoked, so any of them may be left unset.
        /// The per-host callbacks are invoked from inside the scan tasks.
        /// </summary>
        public OnDomainFoundHandler OnDomainFound { get; set; }

        public OnServerFoundHandler OnServerFound { get; set; }

        public OnServersInvestigatedHandler OnServersInvestigated { get; set; }

        public OnShareFoundHandler OnShareFound { get; set; }

        public OnNetworkInvestigatedHandler OnNetworkInvestigated { get; set; }

        public OnServerFinishedHandler OnServerFinished { get; set; }

        /// <summary>
        /// Login and Password are copied into each task's state array when the task starts, so
        /// later changes do not reach tasks already started.
        /// </summary>
        public string Login { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Mirrors the level-100 workstation record. The field order and the Unicode charset must
        /// match it for Marshal.PtrToStructure to read the buffer correctly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WKSTA_INFO_100
        {
            public Int32 platform_id;
            public string computer_name;
            public string lan_group;
            public Int32 ver_major;
            public Int32 ver_minor;
        }
        /// <summary>
        /// Returns 0 on success and allocates bufptr. That buffer must be released with
        /// NetApiBufferFree.
        /// </summary>
        [DllImport("netapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int NetWkstaGetInfo(string servername, int level, out IntPtr bufptr);

        [DllImport("Netapi32.dll", SetLastError = true)]
        static extern int NetApiBufferFree(IntPtr Buffer);

        /// <summary>
        /// The resolved identity of one host, cached under the name it was looked up by.
        /// </summary>
        private struct NormalizedHostInfo
        {
            public string HostName;
            public string DomainName;
            public string IpAddress;
        }


        /// <summary>
        /// Holds every task started by ServerFound. WaitForScanTasks removes tasks from it as it
        /// waits on them.
        /// </summary>
        private ConcurrentBag<Task> _scanTasks = new ConcurrentBag<Task>();
        /// <summary>
        /// The source is created once and never replaced. After StopScan, tasks started later on
        /// this instance receive an already-cancelled token.
        /// </summary>
        private CancellationTokenSource _cancellationSource = new CancellationTokenSource();
        private CancellationToken _cancellation
        {
            get { return _cancellationSource.Token; }
        }

        /// <summary>
        /// Blocks until every collected task has ended. Task.Wait rethrows as AggregateException
        /// when a task ended cancelled or faulted, and that ends the loop early.
        /// </summary>
        public void WaitForScanTasks()
        {
            Task scanTask;
            while (_scanTasks.TryTake(out scanTask))
            {
                if (!scanTask.IsCompleted)
                {
                    logger.Warn("OnCurrentPageChanged()=> Task is not completed, waiting...");
                }
                scanTask.Wait();
                if (!scanTask.IsCompleted)
                {
                    logger.Warn("OnCurrentPageChanged()=> Task is not completed");
                }

            }

        }

        public void StopScan()
        {
            // Cancelling stops share loops at the next share. It also suppresses OnServerFound,
            // OnServerFinished and the final notification, and leaves tasks in the cancelled
            // state.
            _cancellationSource.Cancel();
        }
     
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Keyed by the name as passed in, after the backslashes are stripped. Entries are never
        /// removed, so results persist across scans on this instance.
        /// </summary>
        private readonly DLPCommon.ConcurrentDictionary<string, NormalizedHostInfo> _normalizedHostNamesByOriginalName = new DLPCommon.ConcurrentDictionary<string, NormalizedHostInfo>();

        private ServerEnumerator _serverEnumerator;

        /// <summary>
        /// Counts host tasks that have been started but not yet finished. It is incremented before
        /// each task starts and decremented in the task's finally block.
        /// </summary>
        private int _sharesEnumThreadCounter;
        /// <summary>
        /// Goes from 0 to 1 once enumeration has completed or a single host was requested. It is
        /// read together with the counter to decide completion.
        /// </summary>
        private int _serversScanned = 0;

        #region Public Methods

        object locker = new object();

        /// <summary>
        /// Resets the task counter and starts enumeration. Whichever side finishes last fires
        /// OnNetworkInvestigated: the enumerator's OnCompleted when no host task is running,
        /// otherwise the last host task's finally block.
        /// </summary>
        public void Investigate(string login, string password)
        {
            logger.Info("Investigating network");
            Login = login;
            Password = password;
            _sharesEnumThreadCounter = 0;

            this._serverEnumerator = new ServerEnumerator
            {
                OnServer = ServerFound,
                OnDomain = d => { if (this.OnDomainFound != null) this.OnDomainFound(d); },
                OnCompleted = () =>
                              {
                                  if (this.OnServersInvestigated != null)
                                      this.OnServersInvestigated();

                                  // The flag is set before the counter is checked, so a host task
                                  // that finishes concurrently sees the flag and can notify
                                  // itself.
                                  Interlocked.Exchange(ref _serversScanned,1);
                                  
                                  if (_sharesEnumThreadCounter == 0)
                                  {
                                      this.NotifyNetworkInvestigated();
                                  }

                              }
            };
            this._serverEnumerator.Scan(Login, Password);
        }


        /// <summary>
        /// The flag is set before ServerFound runs, so the lone host task finds a count of zero and
        /// the flag set in its finally block, and raises OnNetworkInvestigated.
        /// </summary>
        public void InvestigateSingleServer(string login, string password, string server)
        {
            logger.Info("Investigating single host: {0}",server);
            // The password is logged only as asterisks of the same length, or a single asterisk
            // when it is empty.
            logger.Trace("Impersonate()=> host {0}, login {1}, pass {2}", server, login,
                            new string('*', string.IsNullOrEmpty(password)? 1: password.Length));
            Login = login;
            Password = password;

            Interlocked.Exchange(ref _serversScanned, 1);

            
            ServerFound(server, "");

        }

        #endregion

        #region  Private Methods

        /// <summary>
        /// The counter is incremented synchronously, before the task exists, so no completion check
        /// can see zero while this host is still pending.
        /// </summary>
        private void ServerFound(string serverName, string domainName = "")
        {

            int serverThreadCounter = Interlocked.Increment(ref _sharesEnumThreadCounter);

            Console.WriteLine("Network scanner: {0} threads working", serverThreadCounter);


            var t = Task.Factory.StartNew(serverAndDomain =>
                                  {

                                      string[] array = serverAndDomain as string[];
                                      // The state array built at the StartNew call always has four
                                      // entries: server, domain, login and password.
                                      if (array == null || array.Length != 4)
                                      {
                                          return;
                                      }

                                      string serverNameFull = array[0] as string;
                                      string _domainName = array[1] as string;
                                      string login = array[2] as string;
                                      string password = array[3] as string;

                                      string error = null;

                                      try
                                      {
                                      if (!string.IsNullOrEmpty(serverNameFull))
                                      {

                                          logger.Info("Enumerating shares for {0}", serverNameFull);

                                          // Removes UNC backslashes, so "\\FILESRV" becomes
                                          // "FILESRV". After the first of the three normalization
                                          // calls, the other two read the cached entry.
                                          string serverFQName = serverNameFull.Replace(@"\\", "");
                                          string hostName = NormalizedServerName(serverFQName);
                                          string domain = NormalizedDomainName(serverFQName);
                                          string ip = NormalizedIpAddress(serverFQName);
                                          
                                          // Once a stop is requested, the server is not reported.
                                          if (!_cancellation.IsCancellationRequested)
                                          {
                                            if (this.OnServerFound != null && serverNameFull != null)
                                                this.OnServerFound(hostName,domain,ip);
                                          }

                                          using (var imp = new DLPCommon.Impersonator())
                                          {
                                              // Enumerate host shares
                                              imp.Impersonate(serverNameFull, login, password);
                                              var sc = new ShareCollection(serverNameFull);
                                              // Maps the share collection status to the error text
                                              // that the state mapping below tests. Any other
                                              // status leaves error null.
                                              error = sc.GetStatus() == ShareCollection.Status.Offline ? "Offline" :
                                                      sc.GetStatus() == ShareCollection.Status.AccessDenied
                                                          ? "Access Denied"
                                                          : null;

                                              // Cancellation is checked before each share, so a
                                              // stop ends the listing after the current share.
                                              foreach (DLP.Network.ShareEnumerator.Share share in sc)
                                              {
                                                  if (_cancellation.IsCancellationRequested)
                                                  {
                                                      break;
                                                  }

                                                  if (OnShareFound != null)
                                                      OnShareFound(hostName, share);

                                              }
                                          }
                                      }


                                      // Check if host is accessible 
                                      string srvName = serverNameFull.Replace(@"\\", "");
                                      string serverName = NormalizedServerName(srvName);
                                      if (!_cancellation.IsCancellationRequested)
                                      {
                                          // No error, or an unrecognized error, means Online.
                                          // "Access Denied" means AccessDenied.
                                          HostStates resultState = HostStates.Online;

                                          if (string.IsNullOrEmpty(error))
                                          {
                                              resultState = HostStates.Online;
                                          }
                                          else if (error.Equals("Access Denied", StringComparison.CurrentCultureIgnoreCase))
                                          {
                                              resultState = HostStates.AccessDenied;
                                          }
                                          else if (error.Equals("Offline", StringComparison.CurrentCultureIgnoreCase))
                                          {
                                              // The state becomes Offline only if CheckOffline
                                              // throws SmbPortClosedException. If it returns
                                              // normally, the state stays Online while error still
                                              // reads "Offline". Other exceptions leave the task,
                                              // and the finally block still runs.
                                              try
                                              {
                                                  DLPCommon.AccessCheck.CheckOffline(serverName, Properties.Settings.Default.CheckOfflineTimeout * 1000);  //in seconds                                          
                                              }
                                              catch (DLPCommon.SmbPortClosedException ex)
                                              {
                                                  resultState = HostStates.Offline;
                                                  logger.Error(ex.ToString());
                                              }


                                          }
                                          else
                                          {
                                              resultState = HostStates.Online;
                                          }

                                          if (OnServerFinished != null)
                                              OnServerFinished(serverName, resultState, error);
                                      }
                                      }
                                      finally
                                      {
                                      // Runs whether or not the body threw, so the count of
                                      // running tasks stays accurate. The task that brings it to
                                      // zero after the flag is set raises the notification, unless
                                      // a stop was requested.
                                      int tc = Interlocked.Decrement(ref _sharesEnumThreadCounter);


                                      Console.WriteLine("Network scanner: {0} threads working", tc);

                                      if (!_cancellation.IsCancellationRequested)
                                      {
                                          
                                          if (tc == 0 && _serversScanned == 1)
                                          {
                                              this.NotifyNetworkInvestigated();
                                          }
                                      }
                                      }

                                      // Ends the task in the cancelled state when a stop was
                                      // requested, which WaitForScanTasks then sees as an
                                      // exception.
                                      _cancellation.ThrowIfCancellationRequested();

                                  }, new string[] { serverName, domainName, this.Login, Password }, _cancellation);

            // Kept so that WaitForScanTasks can wait for it later.
            _scanTasks.Add(t);

        }


        private void NotifyNetworkInvestigated()
        {
            logger.Info("Network investigated");
            if (this.OnNetworkInvestigated != null)
            {
                this.OnNetworkInvestigated();
            }
        }


        #endregion  private Methods

        #region Host & Domain Names Normalization


        /// <summary>
        /// Upper-cased, so "web" becomes "WEB". Domain and IP are returned as resolved.
        /// </summary>
        public string NormalizedServerName(string serverNameOrIp)
        {
            return GetNormalizedHostInfo(serverNameOrIp).HostName.ToUpper();

        }

        public string NormalizedDomainName(string serverNameOrIp)
        {
            return GetNormalizedHostInfo(serverNameOrIp).DomainName;
        }
        public string NormalizedIpAddress(string serverNameOrIp)
        {
            return GetNormalizedHostInfo(serverNameOrIp).IpAddress;
        }

        /// <summary>
        /// Two tasks that ask for the same uncached name at the same time may both resolve it. The
        /// later write then replaces the earlier one.
        /// </summary>
        private NormalizedHostInfo GetNormalizedHostInfo(string serverNameOrIp)
        {
            NormalizedHostInfo r;
            // Get saved copy
            if (!_normalizedHostNamesByOriginalName.TryGetValue(serverNameOrIp, out r))
            {
                // Manually try to resolve name
                r = RetrieveNormalizedHostInfo(serverNameOrIp);

                // Save copy
                _normalizedHostNamesByOriginalName[serverNameOrIp] = r;
            }

            return r;
        }

        /// <summary>
        /// Queries WMI Win32_ComputerSystem and returns the domain property of the last instance
        /// read, or an empty string if there is none. Workgroup membership only changes what is
        /// logged.
        /// </summary>
        public static string GetLocalDomain()
        {
            string domain = string.Empty;
            SelectQuery query = new SelectQuery("Win32_ComputerSystem");
            using (ManagementObjectSearcher users = new ManagementObjectSearcher(query))
            {
            

                foreach (ManagementObject user in users.Get())
                {

                    if (!(Boolean)user["partofdomain"])
                    {
                        logger.Info("Workgroup: {0} ", user["workgroup"]);
                    }
                    else
                    {
                        logger.Info("Domain: {0} ", user["domain"]);
                    }
                    domain = (string)user["domain"];
                }
            }
            return domain;
        }

        /// <summary>
        /// Splits at the first dot only, so "web.corp.local" gives "web" and "corp.local". A name
        /// with no dot gives the whole name and an empty domain.
        /// </summary>
        public static void SplitFullName(string fullName, out string hostName, out string domainName)
        {
            var values = fullName.Split(".".ToCharArray(), 2);
            hostName = values.Count() > 0 ? values[0] : fullName;
            domainName = values.Count() >= 2 ? values[1] : string.Empty;
        }


        /// <summary>
        /// Returns true when either field was filled. Each ref value is left as passed when its
        /// field is empty. A non-zero return code throws with that code, which both callers catch.
        /// </summary>
        private static bool GetHostInfo100(string address, ref string hostName, ref string domainName)
        {

            bool result = false;
            IntPtr buffer;
            int rc = NetWkstaGetInfo(address, 100, out buffer);

            int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(WKSTA_INFO_100));

            // If the call succeeds, return data
            if (rc == 0)
            {
                // Create a WKSTA_INFO_100 and 
                // populate it with the values returned 
                // from the call to NetWkstaGetInfo (stored in 'buffer').
                WKSTA_INFO_100 tmp = (WKSTA_INFO_100)
                System.Runtime.InteropServices.Marshal.PtrToStructure(buffer,
                    typeof(WKSTA_INFO_100));

                if (!string.IsNullOrEmpty(tmp.computer_name))
                {
                    hostName = tmp.computer_name;
                    result = true;
                }
                if (!string.IsNullOrEmpty(tmp.lan_group))
                {
                    domainName = tmp.lan_group;
                    result = true;
                }

                // Free the allocated memory.
                NetApiBufferFree(buffer);

            }
            else
            {
                throw new Exception(string.Format("NetWkstaGetInfo returned {0}", rc));
            }

            return result;

        }

        /// <summary>
        /// IP literals take the reverse-lookup path, and anything else is treated as a host name.
        /// </summary>
        private NormalizedHostInfo RetrieveNormalizedHostInfo(string serverNameOrIp)
        {

            IPAddress address;
            if (IPAddress.TryParse(serverNameOrIp, out address))
            {
                return RetrieveNormalizedHostInfoByIpAddress(address);
            }
            else
            {
                return RetrieveNormalizedHostInfoByHostName(serverNameOrIp);
            }
        }

        /// <summary>
        /// A loopback address resolves to the local machine name and WMI domain, any other address
        /// to a reverse DNS lookup. If DNS leaves the host or the domain empty, NetWkstaGetInfo is
        /// asked as well.
        /// </summary>
        private NormalizedHostInfo RetrieveNormalizedHostInfoByIpAddress(IPAddress address)
        {
            NormalizedHostInfo result;

            result.IpAddress = address.ToString();

            string hostName, domainName;
            string hostName2 = string.Empty;
            string domainName2 = string.Empty;

            try
            {
                if (IPAddress.IsLoopback(address))
                {
                    hostName = Environment.MachineName.ToUpper();
                    domainName = GetLocalDomain();
                }
                else
                {

                    var hostEntry = Dns.GetHostEntry(address);

                    SplitFullName(hostEntry.HostName, out hostName, out domainName);

                }

            }
            catch (Exception ex)
            {
                logger.Warn("DNS resolve of Host/Domain name failed for address {0}: {1}", address.ToString(), ex);
                hostName = string.Empty;
                domainName = string.Empty;
            }

            logger.Info("DNS results: host = {0}, domain = {1}", hostName, domainName);

            if (string.IsNullOrEmpty(hostName) || string.IsNullOrEmpty(domainName))
            {
                logger.Info("Retrieving domain name using NET API");
                try
                {
                    // The workstation query targets the DNS host name when one was found, and the
                    // address text otherwise.
                    string resolveHostName = string.IsNullOrEmpty(hostName) ? address.ToString() : hostName;
                    GetHostInfo100(resolveHostName, ref hostName2, ref domainName2);
  
                }
                catch (Exception ex)
                {
                    logger.Warn("NET resolve of Host/Domain name failed for host {0}: {1}", address.ToString(), ex);
                    hostName2 = string.Empty;
                    domainName2 = string.Empty;
                }

                logger.Info("NET results: host = {0}, domain = {1}", hostName2, domainName2);
            }

            // DNS values win field by field, and the workstation values only fill gaps. For
            // example, DNS host "web" with an empty domain plus workstation domain "CORP" gives
            // "web" and "CORP".
            result.HostName = string.IsNullOrEmpty(hostName) ? hostName2 : hostName;
            result.DomainName = string.IsNullOrEmpty(domainName) ? domainName2 : domainName;

            if (string.IsNullOrEmpty(result.HostName))
            {
                logger.Warn("Failed to retrieve host name, using address {0}", address.ToString());
                // Falls back to the address text so that callers always get a displayable name.
                result.HostName = address.ToString();
            }
            if (string.IsNullOrEmpty(result.DomainName))
            {
                logger.Warn("Failed to retrieve domain name for {0}", address.ToString());
                // Turns a null domain from either source into an empty string.
                result.DomainName = string.Empty;
            }


            return result;

        }
        /// <summary>
        /// Forward DNS gives the full name and the first listed address. If DNS throws, IpAddress
        /// stays null, because the struct starts with default fields.
        /// </summary>
        private NormalizedHostInfo RetrieveNormalizedHostInfoByHostName(string inputHostName)
        {
            NormalizedHostInfo result = new NormalizedHostInfo();


            string hostName, domainName;
            string hostName2 = string.Empty;
            string domainName2 = string.Empty;

            try
            {

                var hostEntry = Dns.GetHostEntry(inputHostName);

                SplitFullName(hostEntry.HostName, out hostName, out domainName);

                result.IpAddress = hostEntry.AddressList.Count() > 0
                                       ? hostEntry.AddressList.First().ToString()
                                       : string.Empty;

                // Only an exact upper-case "LOCALHOST" is replaced by the local machine name and
                // WMI domain.
                if (hostName == "LOCALHOST")
                {
                    hostName = Environment.MachineName.ToUpper();
                    domainName = GetLocalDomain();
                }

            }
            catch (Exception ex)
            {
                logger.Warn("DNS resolve of Host/Domain name failed for host {0}: {1}", inputHostName, ex);
                hostName = string.Empty;
                domainName = string.Empty;
            }

            logger.Info("DNS results: host = {0}, domain = {1}", hostName, domainName);

            if (string.IsNullOrEmpty(hostName) || string.IsNullOrEmpty(domainName))
            {
                logger.Info("Retrieving domain name using NET API");
                try
                {
                    // The workstation query always targets the name as given.
                    GetHostInfo100(inputHostName, ref hostName2, ref domainName2);

                }
                catch (Exception ex)
                {
                    logger.Warn("NET resolve of Host/Domain name failed for host {0}: {1}", inputHostName, ex);
                    hostName2 = string.Empty;
                    domainName2 = string.Empty;
                }

                logger.Info("NET results: host = {0}, domain = {1}", hostName2, domainName2);
            }

            result.HostName = string.IsNullOrEmpty(hostName) ? hostName2 : hostName;
            result.DomainName = string.IsNullOrEmpty(domainName) ? domainName2 : domainName;


            if (string.IsNullOrEmpty(result.HostName))
            {
                logger.Warn("Failed to retrieve host name, using input name {0}", inputHostName);
                // Falls back to the name as given when neither DNS nor the workstation query
                // produced a host name.
                result.HostName = inputHostName;
            }
            if (string.IsNullOrEmpty(result.DomainName))
            {
                logger.Warn("Failed to retrieve domain name for {0}", inputHostName);
                result.DomainName = string.Empty;
            }


            return result;

        }


        #endregion  
    }
}

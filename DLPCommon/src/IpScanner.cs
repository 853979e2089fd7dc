/*
 * IpScanner tests whether a host is reachable by starting asynchronous TCP connects to ports 139
 * and 445 alongside a one-shot timer. Whichever of the three sources settles the outcome first
 * sets Connected, runs the first handler and releases Wait. Whichever source finishes last runs
 * the last handler. A single Mutex serializes the timer callback, both connect callbacks and Stop,
 * and three "active" flags record which sources have not yet reported. AccessCheck.CheckOffline
 * pings the host and, unless the target is local, runs such a scanner, throwing
 * SmbPortClosedException when neither port connects in time. CheckAccessDenied lists each path,
 * optionally under impersonation, inside a timed Executor call and throws
 * PathNotAccessibleException on the first failure or on timeout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using NLog;
using ZetaLongPaths.Native;

namespace DLPCommon
{
    /// <summary>
    /// Thrown by CheckOffline when the port probe finds neither port reachable before the timer, or
    /// when the probe itself throws.
    /// </summary>
    public class SmbPortClosedException : Exception
    {
    }

    /// <summary>
    /// The callbacks and Stop read and write the flags, sockets and Connected only while holding
    /// mutex; Start sets the flags before any callback can run.
    /// </summary>
    public class IpScanner
    {
        #region Delegates
        /**
         * Delegate for IP scanning completion callback
         * @param scanner scanner instance
         */
        public delegate void OnFinishedHandler(IpScanner scanner);
        #endregion

        #region Data members
        /**
         * Logger
         */
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Becomes true only when a connect callback sees its socket connected while the timer is
        /// still active; the timer path always stores false.
        /// </summary>
        private bool _connected;

        /**
         * TCP client for port 139
         */
        private TcpClient tcp139;

        /**
         * TCP client for port 445
         */
        private TcpClient tcp445;

        /**
         * Timer
         */
        private Timer timer;

        /**
         * Host
         */
        private string host;

        /**
         * Address
         */
        private IPAddress address;

        /**
         * First completed event handler
         */
        private OnFinishedHandler firstHandler;

        /**
         * Last completed event handler
         */
        private OnFinishedHandler lastHandler;

        /**
         * Handle for TCP 139
         */
        private IAsyncResult handle139;

        /**
         * Handle for TCP 445
         */
        private IAsyncResult handle445;

        /**
         * Is timer active
         */
        private bool timerActive;

        /**
         * Is TCP 139 client active
         */
        private bool tcp139Active;

        /**
         * Is TCP 445 client active
         */
        private bool tcp445Active;

        /**
         * Event mutex
         */
        private Mutex mutex;

        /**
         * Event object to wait for the first event
         */
        private AutoResetEvent waitEvent;

        #endregion

        #region Public functions
        /**
         * IPScanner constructor
         */
        public IpScanner(string host, OnFinishedHandler first, OnFinishedHandler last)
        {
            this.host = host;
            this.address = null;
            // Without an address the clients use the default address family and BeginConnect
            // resolves the host name itself.
            tcp139 = new TcpClient();
            tcp445 = new TcpClient();
            firstHandler = first;
            lastHandler = last;
            // The mutex orders the three callbacks and Stop; waitEvent auto-resets, so each Set
            // releases at most one Wait.
            mutex = new Mutex();
            waitEvent = new AutoResetEvent(false);
        }

        public IpScanner(IPAddress address, OnFinishedHandler first, OnFinishedHandler last)
        {
            host = null;
            this.address = address;
            // Clients are created for the address's family so that an IPv6 address can be
            // connected.
            tcp139 = new TcpClient(address.AddressFamily);
            tcp445 = new TcpClient(address.AddressFamily);
            firstHandler = first;
            lastHandler = last;
            mutex = new Mutex();
            waitEvent = new AutoResetEvent(false);
        }

        /**
         * Start the scanning to determine whether the IP is still alive
         */
        public void Start(int timeout)
        {
           logger.Debug("Start()=> ip = {0}", HostString);
            
            // Start timer
            timerActive = true;
            // All three flags must be set before the timer and the connects begin, because their
            // callbacks may run at once on pool threads and use these flags to decide whether they
            // are first or last.
            tcp139Active = true;
            tcp445Active = true;
            // One-shot timer: due after timeout ms, and a period of 0 means it does not repeat.
            timer = new Timer(OnTimer, this, timeout, 0);
            logger.Debug("Start()=> ip = {0}, step 1", HostString);

            // Start connections
            try {
                // An explicit address takes precedence; otherwise BeginConnect is given the host
                // string.
                if (address != null) {
                    handle139 = tcp139.BeginConnect(address, 139, OnTcp139Event, tcp139);
                    logger.Debug("Start()=> address = {0}, step 2", HostString);
                    handle445 = tcp445.BeginConnect(address, 445, OnTcp445Event, tcp445);
                    logger.Debug("Start()=> address = {0}, step 3", HostString);
                }
                else {
                    handle139 = tcp139.BeginConnect(host, 139, OnTcp139Event, tcp139);
                    logger.Debug("Start()=> host = {0}, step 2", HostString);
                    handle445 = tcp445.BeginConnect(host, 445, OnTcp445Event, tcp445);
                    logger.Debug("Start()=> host = {0}, step 3", HostString);
                }
            }
            catch (Exception e) {
                // A failing BeginConnect is only logged and its flag stays set, so Wait can then
                // be released only by the timer or by the other port connecting.
                logger.Warn("Start()=> Error connecting to host: {0}", e);
            }
            logger.Debug("Start()=> ip = {0}, step 4", HostString);
        }

        /**
         * Try to stop the background work and wait for resource to clean
         */
        public void Stop()
        {
            // Holding the mutex keeps Stop from closing a socket while a callback is reading its
            // state or calling EndConnect.
            mutex.WaitOne();
            logger.Debug("Stop()=> ip = {0}, flags = {1} {2} {3} {4}", HostString,
                    tcp139Active ? 1 : 0, tcp445Active ? 1 : 0, timerActive ? 1 : 0, Connected ? 1 : 0);

            if (tcp139.Client != null) {
                try {
                    if (tcp139.Connected) {
                        logger.Debug("Stop()=> ip = {0}, disconnecting socket 139", HostString);
                        // Only a connected socket is disconnected first; an exception from
                        // Disconnect or Close is logged and the flag is still cleared.
                        tcp139.Client.Disconnect(true);
                    }
                   
                    logger.Debug("Stop()=> ip = {0}, closing socket 139", HostString);
                    tcp139.Close();
                }
                catch (Exception e) {
                    logger.Warn("Stop()=> ip = {0}, EndConnect 139 failed: {1}", HostString, e);
                }

                // Clearing the flag makes a later OnTcp139Event see tcpWasActive as false, so it
                // neither reports a result nor runs the last handler.
                tcp139Active = false;
            }

            if (tcp445.Client != null) {

                try {
                    if (tcp445.Connected) {
                        logger.Debug("Stop()=> ip = {0}, disconnecting socket 445", HostString);
                        tcp445.Client.Disconnect(true);
                    }

                   
                    logger.Debug("Stop()=> ip = {0}, closing socket 445", HostString);
                    tcp445.Close();
                }
                catch (Exception e)
                {
                    logger.Warn("Stop()=> ip = {0}, EndConnect 445 failed: {1}", HostString, e);
                }

                // Same rule as for port 139: a late OnTcp445Event after Stop changes nothing.
                tcp445Active = false;
            }
            logger.Debug("Stop()=> ip = {0}, done", HostString);
            mutex.ReleaseMutex();
        }

        /**
         * Wait for connection status
         */
        public bool Wait()
        {
            logger.Debug("Wait()=> ");
            // Blocks with no timeout until InvokeFirstHandler sets the event; after Start, the
            // one-shot timer bounds this wait when neither connect reports first.
            waitEvent.WaitOne();
            return Connected;
        }
        #endregion

        #region Properties
        public bool Connected
        {
            get { return _connected; }
            set { _connected = value; }
        }

        #endregion

        #region Handlers
        /**
         * Timer handler
         */
        public void OnTimer(object o)
        {
            mutex.WaitOne();
            // The timer never sees a connection, so when it settles the outcome it reports not
            // connected.
            bool connected = false;
            logger.Debug("OnTimer()=> ip = {0}, flags = {1} {2} {3} {4},  connected = {5}",
                HostString, tcp139Active?1:0, tcp445Active?1:0, timerActive?1:0, Connected?1:0, connected?1:0);
            bool timerWasActive = timerActive;
            if (timerActive)
            {
                // Last event
                if (!Connected) {
                    Connected = connected;
                    InvokeFirstHandler(this);
                }
                timerActive = false;
            }

            // All events are recieved
            if (timerWasActive && !timerActive &&!tcp139Active && !tcp445Active)
            {
                InvokeLastHandler(this);
            }
            mutex.ReleaseMutex();
        }

        /**
         * Handler for TCP port 139
         */
        public void OnTcp139Event(IAsyncResult result)
        {
            try {
                mutex.WaitOne();
                logger.Debug("OnTcp139Event()=> ip = {0}, flags = {1} {2} {3} {4}",
                    HostString, tcp139Active ? 1 : 0, tcp445Active ? 1 : 0, timerActive ? 1 : 0, Connected ? 1 : 0);
                // Remembers whether this callback is the one that clears the flag, so a callback
                // arriving after Stop cannot trigger the last handler.
                bool tcpWasActive = tcp139Active;
                if (tcp139Active)
                {
                    // Update socket status
                    bool connected = tcp139.Connected;
                    logger.Debug("OnTcp139Event()=> ip = {0}, flags = {1} {2} {3} {4},  connected = {5}",
                        HostString, tcp139Active ? 1 : 0, tcp445Active ? 1 : 0, timerActive ? 1 : 0, Connected ? 1 : 0, connected ? 1 : 0);
                    
                    // Close the socket
                    try {
                        logger.Debug("OnTcp139Event()=> ip = {0}, end connect 139", HostString);
                        tcp139.EndConnect(result);
                    }
                    catch (Exception e)
                    {
                        logger.Warn("OnTcp139Event()=> ip = {0}, error occured during end conenct: {1}", HostString, e);
                    }
                    // The port reports when it connected, or when it failed and 445 has already
                    // finished. Example: 139 fails while 445 is pending, so invoke is false; 445
                    // then fails with 139 inactive, so invoke is true and Connected is stored as
                    // false.
                    bool invoke = !Connected && (connected || !tcp445Active);
                    // Once the timer has fired, the outcome is fixed and a late connection no
                    // longer changes Connected.
                    if (timerActive) {
                        if (invoke) {
                            Connected = connected;
                            InvokeFirstHandler(this);
                        }
                    }
                    tcp139Active = false;
                }
                // The last handler runs from whichever source finishes last, and only when this
                // callback itself cleared its flag.
                if (tcpWasActive && !timerActive && !tcp139Active && !tcp445Active) {
                    InvokeLastHandler(this);
                }

            }
            catch (Exception e) {
                logger.Warn("OnTcp139Event()=> ip = {0}, exception: {1}", HostString, e);
            }
            finally {
                // Released in finally so an exception from a handler does not leave the mutex
                // held, which would block Stop and the other callbacks.
                mutex.ReleaseMutex();
            }
        }

        /**
         * Handler for TCP port 445
         */
        public void OnTcp445Event(IAsyncResult result)
        {
            try {
                mutex.WaitOne();
                logger.Debug("OnTcp445Event()=> ip = {0}, flags = {1} {2} {3} {4}",
                    HostString, tcp139Active ? 1 : 0, tcp445Active ? 1 : 0, timerActive ? 1 : 0, Connected ? 1 : 0);
                bool tcpWasActive = tcp445Active;
                if (tcp445Active) {
                    // Update socket status
                    bool connected = tcp445.Connected;
                    logger.Debug("OnTcp445Event()=> ip = {0}, flags = {1} {2} {3} {4},  connected = {5}",
                        HostString, tcp139Active ? 1 : 0, tcp445Active ? 1 : 0, timerActive ? 1 : 0, Connected ? 1 : 0, connected ? 1 : 0);
                    // Close the socket

                    try {
                        logger.Debug("OnTcp445Event()=> ip = {0}, end connect 445", HostString);
                        tcp445.EndConnect(result);
                    }
                    catch (Exception e)
                    {
                        logger.Warn("OnTcp445Event()=> ip = {0}, error occured during end connect: {1}", HostString, e);
                    }
                    // Mirror of the 139 rule: a failure on 445 is reported only when 139 has
                    // already finished.
                    bool invoke = !Connected && (connected || !tcp139Active);
                    if (timerActive) {
                        if (invoke) {
                            Connected = connected;
                            InvokeFirstHandler(this);
                        }
                    }
                    tcp445Active = false;
                }
                
                if (tcpWasActive && !timerActive && !tcp139Active && !tcp445Active) {
                    InvokeLastHandler(this);
                }
            }
            catch (Exception e) {
                logger.Warn("OnTcp445Event()=> ip = {0}, exception: {1}", HostString, e);
            }
            finally {
                mutex.ReleaseMutex();
            }
        }
        #endregion
        #region Private functions
        public string Host {
            get { return host; }
        }

        public IPAddress Address {
            get { return address; }
        }

        /// <summary>
        /// waitEvent is set after the handler runs, so Wait returns only after the first handler
        /// has finished.
        /// </summary>
        protected void InvokeFirstHandler(IpScanner scanner) {
            if (firstHandler != null) {
                firstHandler(scanner);
            }
            waitEvent.Set();
        }

        protected void InvokeLastHandler(IpScanner scanner)
        {
            if (lastHandler != null) {
                lastHandler(scanner);
            }
        }

        /// <summary>
        /// Each constructor sets only one of address and host, so the string comes from whichever
        /// was given.
        /// </summary>
        public string HostString {
            get {
                if (address == null) return host;
                return address.ToString();
            }
        }
        #endregion        
    }

	/**
	 * Access checker
	 */
	public class AccessCheck
	{
        #region Data members
        private static Logger logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Public Functions
        /// <summary>
        /// Win32 error numbers as returned by GetLastWin32Error.
        /// </summary>
        public enum Win32ErrorCode
        {
            ERROR_NOT_READY = 21,
            ERROR_BAD_NET_NAME = 67,
            ERROR_NETNAME_DELETED = 64
        }

        /// <summary>
        /// Counts loopback, IPv6 link-local and any unicast address assigned to a local interface
        /// as local; the interfaces are enumerated again on every call.
        /// </summary>
        public static bool IsLocalAddress(IPAddress address) {
            if (IPAddress.IsLoopback(address)) {
                return true;
            }
            if (address.IsIPv6LinkLocal) {
                return true;
            }

            foreach (NetworkInterface netInterface in NetworkInterface.GetAllNetworkInterfaces()) {
                UnicastIPAddressInformationCollection addresses = netInterface.GetIPProperties().UnicastAddresses;
                foreach (UnicastIPAddressInformation addressInformation in addresses) {
                    if (address.Equals(addressInformation.Address)) {
                        return true;
                    }
                }
            }
            return false;
        }
        
        /**
         * Check whether the host is offline using Windows networking libraries
         */
        public static IPAddress CheckOffline(string hostName, int timeout) {
            logger.Info("Checking host {0} for offline with {1} ms timeout", hostName, timeout);
            IPAddress address = null;
            logger.Debug("CheckOffline() => {0}", hostName);
            Ping ping = new Ping();
            logger.Info("CheckOffline()=> sending ping to {0}", hostName);
            PingReply resp;
            try {
                // A thrown ping or a non-success status leaves address null rather than failing
                // the check.
                resp = ping.Send(hostName, timeout);
                if (resp.Status == IPStatus.Success) {
                    logger.Info("CheckOffline()=> ping reply got, address is {0}", resp.Address.ToString());
                    address = resp.Address;
                }
                else {
                    logger.Info("CheckOffline()=> ping failed, reason {0}", resp.Status.ToString());
                }
            }
            catch (Exception e) {
                logger.Warn("CheckOffline()=> error executing ping: {0}", e);
            }

            // Without a ping reply there is no address to test, so local stays false and the port
            // probe runs against the host name.
            bool local = false;
            if (address != null) {
                local = IsLocalAddress(address);
            }
            try {
                logger.Info("Checking host for offline: {0}", hostName);
                // The port probe is skipped for local addresses and for the literal loopback
                // names, which are compared case-insensitively.
                if (!local && !(hostName.Equals("127.0.0.1", StringComparison.CurrentCultureIgnoreCase)) && !(hostName.ToUpper().Equals("LOCALHOST", StringComparison.CurrentCultureIgnoreCase))) {
                    logger.Info("Connecting to {0} using 139 and 445 ", address != null ? address.ToString() : hostName);
                    // No handlers are passed; the scanner is used only through Wait, which returns
                    // once the first result is set.
                    IpScanner scanner = address != null ? new IpScanner(address, null, null) : new IpScanner(hostName, null, null);
                    scanner.Start(timeout);
                    bool connected = scanner.Wait();
                    // The sockets are released before the result is acted on, whatever the
                    // outcome.
                    scanner.Stop();
                    logger.Info("Port check for netbios/smb completed, connection to {0} {1}", scanner.HostString, connected ? "succeed" : "failed");
                    if (!connected) {
                        throw new SmbPortClosedException();
                    }
                }
            }
            catch (Exception e) {
                // The SmbPortClosedException thrown above is caught here as well, so every failure
                // of the probe leaves this method as the same exception type.
                logger.Info("Checking host {0} for offline aborted with exception: {1}, assuming host as offline", hostName, e);
                throw new SmbPortClosedException();
            }
            // Returns the address from the ping reply, or null when the ping failed but the probe
            // passed or was skipped for a loopback name.
            return address;
        }

        /**
         * Try to enumerate the given path, returning the Win32 error on failure
         */
        private static bool TryAccessDirectory(string path, out int lastError) {
            lastError = 0;
            PInvokeHelper.WIN32_FIND_DATA findData;
            // Searching path\*.* succeeds only if the directory can be listed, and the search
            // handle is closed at once.
            IntPtr handle = PInvokeHelper.FindFirstFile(path, out findData);
            if (handle != PInvokeHelper.INVALID_HANDLE_VALUE) {
                PInvokeHelper.FindClose(handle);
            }
            else {
                // The error code is read right after the failed call, before the logging below
                // makes other calls.
                lastError = Marshal.GetLastWin32Error();
                logger.Info("TryAccessDirectory: {0}", new Win32Exception(lastError).Message);
            }
            return handle != PInvokeHelper.INVALID_HANDLE_VALUE;
        }

        /**
         * Determine whether the target is accessible with 'login' parameter under impersonated context
         */
        public static void CheckAccessDenied(List<string> pathList, string hostName, string login, string password, int timeout) {
            logger.Info("Checking for access {0} targets at host {1} with timeout {2}", pathList.Count, hostName, timeout);
            string lastProcessedPath = null;

            // Executor.Execute runs the checks with the timeout; a false result is treated below
            // as a timeout.
            bool status = Executor.Execute(
                () => {
                    // The impersonator is disposed when the block ends, including when a path
                    // throws; with no login the paths are checked under the current identity.
                    using (Impersonator impersonator = new Impersonator()) {
                        if (!string.IsNullOrEmpty(login)) {
                            impersonator.Impersonate(hostName.ToUpper(), login, password);
                        }

                        // check target access for each of ancestor
                        foreach (string path in pathList) {
                            // Recorded before each check so a timeout can name the path that was
                            // in progress.
                            lastProcessedPath = path;
                            int errorCode;
                            // The \*.* suffix lists the directory's contents rather than matching
                            // the directory entry itself.
                            if (TryAccessDirectory(path + @"\*.*", out errorCode)) {
                                // access possible, passes check continue
                                logger.Info("Target {0} is accessible under {1}:{2}", path, login ?? "%not set%", password == null ? "%not set%" : new string('*', password.Length));
                                continue;
                            }

                            string message = new Win32Exception(errorCode).Message;
                            logger.Info("Target {0} is not accessible under {1}:{2}, errorCode = {3}, reason: {4}", path, login ?? "%not set%", password == null ? "%not set%" : new string('*', password.Length), errorCode, message);
                            // The first path that cannot be listed throws, so the paths after it
                            // are not checked.
                            throw new PathNotAccessibleException(path, errorCode, message);
                        }
                    }
                    return;
                }, timeout);
            // lastProcessedPath is null if the timeout came before the first path was reached.
            if (!status) {
                logger.Error("Scanner coulnd't determine whether the target {0} is accessible during {1} ms => assuming target as not accessible", lastProcessedPath, timeout);
                // Error code 0 marks a timeout, as opposed to a real Win32 code from
                // TryAccessDirectory.
                throw new PathNotAccessibleException(lastProcessedPath, 0, string.Format("Access Timeout {0} ms", timeout));
            }
        }
        #endregion
    }
}

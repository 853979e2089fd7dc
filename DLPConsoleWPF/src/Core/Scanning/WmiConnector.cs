/*
 * Runs process work on one host over a WMI management scope. Every public method puts its query
 * inside Wmi, which connects the scope on first use and turns access-denied, unreachable-server
 * and other COM or management failures into the three Wmi exception types. The constructor fixes
 * the host, with empty meaning localhost, and attaches credentials only when the host is not this
 * machine. Queries by image name or process id find or end processes; Win32_Process.Create starts
 * one in a folder below the host's Windows directory; performance data supplies CLR networking
 * counters and per-process resource figures.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;
using NLog;

namespace DLPConsoleWPF.Core.Scanning
{
    /// <summary>
    /// Finds, starts and ends processes on a host through WMI (root\cimv2), with the given
    /// credentials for a remote host and the console's own for this machine. Failures come out as
    /// WmiIsNotAvailableException, WmiUnauthorizedAccessException or WmiUnhandledException.
    /// </summary>
    public class WmiConnector : IDisposable
    {
        /// <summary>
        /// COMException error codes: the RPC server-unavailable code in HRESULT form, and access
        /// denied. unchecked lets these values above int.MaxValue be stored as negative ints,
        /// matching ErrorCode.
        /// </summary>
        private const int RPC_S_SERVER_UNAVAILABLE = unchecked((int)0x800706BA);
        private const int E_ACCESSDENIED = unchecked((int)0x80070005);

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly string _host;
        private readonly ManagementScope _scope;

        public WmiConnector(string host, string login, string password)
        {
            // A null or empty host becomes localhost, which IsLocal then counts as this machine.
            _host = string.IsNullOrEmpty(host) ? "localhost" : host;
            var options = new ConnectionOptions
            {
                Impersonation = ImpersonationLevel.Impersonate,
                EnablePrivileges = true
            };
            // WMI takes no credentials for a connection to this machine.
            if (!string.IsNullOrEmpty(login) && !IsLocal(_host))
            {
                // Username is set even when the password is empty. Without a login, the caller's
                // own identity is used even for a remote host.
                options.Username = login;
                options.Password = password;
            }
            // Example: host srv1 gives the scope path \\srv1\root\cimv2.
            _scope = new ManagementScope(string.Format(@"\\{0}\root\cimv2", _host), options);
        }

        private static bool IsLocal(string host)
        {
            // Matches localhost, "." or this machine's name, ignoring case; an IP address or fully
            // qualified name of this machine is not counted as local, so credentials are still
            // attached for it.
            return host.Equals("localhost", StringComparison.OrdinalIgnoreCase) || host == "." ||
                   host.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Exceptions of other types, such as a failed Convert inside an action, are not caught
        /// here and reach the caller unchanged.
        /// </summary>
        private T Wmi<T>(Func<T> action)
        {
            try
            {
                // Connects on the first call only; later calls reuse the connected scope.
                if (!_scope.IsConnected)
                    _scope.Connect();
                return action();
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new WmiUnauthorizedAccessException(string.Format("WMI access to {0} denied", _host), ex);
            }
            catch (COMException ex)
            {
                // Access denied can surface as UnauthorizedAccessException, as a COMException with
                // E_ACCESSDENIED, or as a ManagementException with AccessDenied; all three become
                // WmiUnauthorizedAccessException, so callers handle one type.
                if (ex.ErrorCode == E_ACCESSDENIED)
                    throw new WmiUnauthorizedAccessException(string.Format("WMI access to {0} denied", _host), ex);
                if (ex.ErrorCode == RPC_S_SERVER_UNAVAILABLE)
                    throw new WmiIsNotAvailableException(string.Format("WMI on {0} is not available", _host), ex);
                // Any other COM error keeps its message and is wrapped as WmiUnhandledException.
                throw new WmiUnhandledException(ex.Message, ex);
            }
            catch (ManagementException ex)
            {
                if (ex.ErrorCode == ManagementStatus.AccessDenied)
                    throw new WmiUnauthorizedAccessException(string.Format("WMI access to {0} denied", _host), ex);
                throw new WmiUnhandledException(ex.Message, ex);
            }
        }

        private ManagementObjectCollection Query(string query)
        {
            // Called only inside Wmi actions, so failures while running or enumerating the query
            // are mapped like connection failures.
            return new ManagementObjectSearcher(_scope, new ObjectQuery(query)).Get();
        }

        /// <summary>
        /// True when a process of that executable runs that the filter accepts; pid is its id.
        /// </summary>
        public bool CheckProcess(string executableName, Func<ManagementBaseObject, bool> filter, out int pid)
        {
            // found stays -1 when no process passes the filter; the lambda writes this local
            // because a lambda cannot capture an out parameter.
            int found = -1;
            var result = Wmi(() =>
            {
                foreach (ManagementBaseObject process in Query(string.Format("SELECT ProcessId, CommandLine FROM Win32_Process WHERE Name = '{0}'", executableName)))
                {
                    if (filter(process))
                    {
                        found = Convert.ToInt32(process["ProcessId"]);
                        // Stops at the first process the filter accepts; with several matches, pid
                        // is whichever one WMI listed first.
                        return true;
                    }
                }
                return false;
            });
            pid = found;
            return result;
        }

        /// <summary>
        /// Ends every process of that executable; true when there was one.
        /// </summary>
        public bool TerminateProcess(string executableName)
        {
            return Wmi(() =>
            {
                bool any = false;
                foreach (ManagementObject process in Query(string.Format("SELECT * FROM Win32_Process WHERE Name = '{0}'", executableName)))
                {
                    // The argument is the exit code given to the ended process. any records only
                    // that a matching process was found, not how Terminate answered.
                    process.InvokeMethod("Terminate", new object[] { 0 });
                    any = true;
                }
                return any;
            });
        }

        /// <summary>
        /// Starts the executable in the folder below the host's Windows directory where the
        /// admin-share upload put it; returns its process id, or -1 when WMI could not start it.
        /// </summary>
        public int ExecuteProcess(string workingFolder, string executableName, string args)
        {
            return Wmi(() =>
            {
                string windowsDirectory = null;
                // Keeps the WindowsDirectory of the last row returned; with no row it stays null
                // and the folder becomes workingFolder alone.
                foreach (ManagementBaseObject os in Query("SELECT WindowsDirectory FROM Win32_OperatingSystem"))
                    windowsDirectory = (string)os["WindowsDirectory"];
                // Plain concatenation, so workingFolder has to begin with a backslash: C:\Windows
                // plus \Temp\x gives C:\Windows\Temp\x.
                var folder = windowsDirectory + workingFolder;

                using (var processClass = new ManagementClass(_scope, new ManagementPath("Win32_Process"), null))
                using (var inParams = processClass.GetMethodParameters("Create"))
                {
                    // The executable path is quoted so spaces in the folder survive, and args are
                    // appended as given. Example: folder C:\Windows\Temp, name s.exe, args -p 1
                    // gives "C:\Windows\Temp\s.exe" -p 1.
                    inParams["CommandLine"] = string.Format("\"{0}\\{1}\" {2}", folder, executableName, args);
                    inParams["CurrentDirectory"] = folder;
                    var outParams = processClass.InvokeMethod("Create", inParams, null);
                    var rc = Convert.ToInt32(outParams["ReturnValue"]);
                    // Create returns 0 on success; any other code is logged and reported as -1
                    // instead of an exception.
                    if (rc != 0)
                    {
                        logger.Error("Win32_Process.Create on {0} returned {1}", _host, rc);
                        return -1;
                    }
                    return Convert.ToInt32(outParams["ProcessId"]);
                }
            });
        }

        /// <summary>
        /// True when the process shows .NET networking counters, i.e. its remoting channels are up.
        /// </summary>
        public bool CheckClrNetworking(string processName, long pid)
        {
            return Wmi(() =>
            {
                // Accepts a counter instance named either exactly after the process or after it
                // with _p and the pid appended, e.g. scanner or scanner_p4120 for pid 4120.
                foreach (ManagementBaseObject counter in Query("SELECT Name FROM Win32_PerfRawData_NETFramework_NETCLRNetworking"))
                {
                    var name = (string)counter["Name"];
                    if (name != null && (name.Equals(processName, StringComparison.OrdinalIgnoreCase) ||
                                         name.Equals(string.Format("{0}_p{1}", processName, pid), StringComparison.OrdinalIgnoreCase)))
                        return true;
                }
                return false;
            });
        }

        /// <summary>
        /// Fills p from the Win32_Process row of pid; returns false and leaves p null when no such
        /// process exists.
        /// </summary>
        public bool GetProcessPerfParams(int pid, out ScannerPerformanceParameters p)
        {
            ScannerPerformanceParameters result = null;
            var found = Wmi(() =>
            {
                foreach (ManagementBaseObject process in Query(string.Format("SELECT * FROM Win32_Process WHERE ProcessId = {0}", pid)))
                {
                    result = new ScannerPerformanceParameters
                    {
                        user_time = Convert.ToUInt64(process["UserModeTime"]),
                        kernel_time = Convert.ToUInt64(process["KernelModeTime"]),
                        handle_count = Convert.ToUInt32(process["HandleCount"]),
                        thread_count = Convert.ToUInt32(process["ThreadCount"]),
                        min_ws_size = Convert.ToUInt32(process["MinimumWorkingSetSize"]),
                        max_ws_size = Convert.ToUInt32(process["MaximumWorkingSetSize"]),
                        page_file_usage = Convert.ToUInt32(process["PageFileUsage"]),
                        peak_page_file_usage = Convert.ToUInt32(process["PeakPageFileUsage"]),
                        virtual_size = Convert.ToUInt64(process["VirtualSize"]),
                        peak_virtual_size = Convert.ToUInt64(process["PeakVirtualSize"]),
                        ws_size = Convert.ToUInt64(process["WorkingSetSize"]),
                        peak_ws_size = Convert.ToUInt64(process["PeakWorkingSetSize"]),
                        read_transfer = Convert.ToUInt64(process["ReadTransferCount"]),
                        write_transfer = Convert.ToUInt64(process["WriteTransferCount"])
                    };
                    // CreationDate and TerminationDate come as WMI datetime strings and are
                    // converted to DateTime; a null one is skipped.
                    if (process["CreationDate"] != null)
                        result.creation_time = ManagementDateTimeConverter.ToDateTime((string)process["CreationDate"]);
                    if (process["TerminationDate"] != null)
                        result.termination_time = ManagementDateTimeConverter.ToDateTime((string)process["TerminationDate"]);
                    // Ticks are 100 ns units measured against this machine's clock, so a process
                    // created 2 s ago gives 20,000,000.
                    result.elapsed_time = (ulong)(DateTime.Now - result.creation_time).Ticks;
                    // Returns on the first row, since a process id matches at most one running
                    // process.
                    return true;
                }
                return false;
            });
            p = result;
            return found;
        }

        /// <summary>
        /// The WMI connection holds nothing that needs releasing; the using blocks of its callers
        /// end its use.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

using System;
using System.Collections.Generic;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using NLog;

namespace DLPScanner
{
    /// <summary>
    /// The root target information (e.g local/remote drive, local/remote share)
    /// </summary>
    public class TargetInfo
    {
        /// <summary>
        /// Resource types
        /// </summary>
        public enum ResourceTypes
        {
            Drive,
            Share
        }

        private static Logger logger = LogManager.GetCurrentClassLogger();
        private readonly bool _isLocal;

        private readonly List<string> _pathList;

        /// <summary>
        /// Resolves a host name to IP address and checks if it's local computer
        /// </summary>
        /// <param name="host">Host name or IP address</param>
        /// <returns><c>True</c> if host is local</returns>
        public bool IsLocalHost(string host)
        {
            try
            {
                logger.Info("IsLocalHost()=> Trying to resolve IP address for host {0}", host);

                IPAddress ip;
                // A literal IP skips DNS. Any failure, such as an unknown host or a DNS error, is
                // logged and treated as not local.
                var ipAddresses = IPAddress.TryParse(host, out ip) ? new[] {ip} : Dns.GetHostAddresses(host);
                var localIPs = new List<IPAddress>();
                var allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (var oneNetworkInterface in allNetworkInterfaces)
                {
                    var unicastAddresses = oneNetworkInterface.GetIPProperties().UnicastAddresses;
                    foreach (var unicastAddress in unicastAddresses)
                    {
                        localIPs.Add(unicastAddress.Address);
                    }
                }

                // The host counts as local if any of its addresses matches any unicast address on
                // any interface of this machine.
                foreach (var oneIP in ipAddresses)
                {
                    foreach (IPAddress localIP in localIPs)
                    {
                        if (oneIP.Equals(localIP))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Warn("IsLocalHost()=> Error resolving IP address for host {0}: {1}", host, e);
            }
            return false;
        }

        /// <summary>
        /// Constructs the target information using the root path
        /// </summary>
        /// <param name="pathList">A list of root paths</param>
        public TargetInfo(List<string> pathList)
        {
            // An empty list is rejected because pathList[0] is read below.
            if (pathList.Count == 0)
                throw new Exception("Target path list is empty");

            _pathList = pathList;
            // Only the first path decides whether the target is UNC or a drive, the host and the
            // resource name; the rest of the list is assumed to share that root. Lower-casing it
            // lets the Split comparison against uri.Host, which comes back lower-case, find the
            // host segment.
            string path = pathList[0].ToLower();

            var uri = new Uri(path);
            if (uri.IsUnc)
            {
                logger.Info(String.Format("{0} is UNC path", path));
                Host = uri.Host;

                var parts = path.Split('\\');
                for (int i = 0; i < parts.Length; i++)
                {
                    ResourcePathLength += 1;
                    if (parts[i] == Host)
                    {
                        if (i + 1 >= parts.Length)
                            break;
                        ResourceName = parts[i + 1];
                        ResourceType = ResourceTypes.Share;
                        // For "\\srv\docs\a" the loop counts one per segment up to the host
                        // (three), then adds 3 + 4, giving 10, which is the length of
                        // "\\srv\docs". If the host never appears as a segment, the count is just
                        // the number of segments.
                        ResourcePathLength += Host.Length + ResourceName.Length;
                        break;
                    }

                }

                _isLocal = IsLocalHost(Host);
                
                if (IsLocal)
                {
                    logger.Info("Host {0} is local, path list will be converted", Host);
                    
                    var networkPathList = new List<string>();

                    // Copy all the network paths
                    foreach (var path2 in _pathList)
                    {
                        networkPathList.Add(path2);
                    }
                    // The list passed in is cleared and refilled in place, so the caller's list
                    // also ends up holding the converted paths.
                    _pathList.Clear();

                    // Convert the network paths to local paths
                    string localResourcePath = null;
                    // The UNC prefix length is captured before the WMI result overwrites
                    // ResourcePathLength with the local folder length. Every network path is cut
                    // by this value.
                    int pathLength = ResourcePathLength;

                    foreach (string path2 in networkPathList)
                    {
                        // The WMI lookup runs once, for the first path that has at least a host
                        // and a share segment; every later path reuses its local folder.
                        if (localResourcePath == null)
                        {
                            // Detect the local share path with WMI (this doesn't quite work for sub-sub folders)
                            string workPath = path2.Replace(@"\\", "");
                            string[] workParts = workPath.Split(new char[] {'\\'}, StringSplitOptions.RemoveEmptyEntries);

                            if (workParts.Length < 2)
                                continue;

                            var scope = new ManagementScope(@"\\" + workParts[0] + @"\root\cimv2");
                            // Backslashes and single quotes are escaped so that the share name
                            // stays inside the quoted WQL literal.
                            string shareName = workParts[1].Replace(@"\", @"\\").Replace("'", @"\'");
                            string query = "Select * From Win32_Share Where Name = '" + shareName + "'";
                            var selectQuery = new SelectQuery(query);

                            using (var searcher = new ManagementObjectSearcher(scope, selectQuery))
                            {
                                foreach (ManagementObject share in searcher.Get())
                                {
                                    // We just care about the first
                                    localResourcePath = share["path"].ToString();
                                    if (localResourcePath.EndsWith(@"\"))
                                        localResourcePath = localResourcePath.Remove(localResourcePath.Length - 1, 1);
                                    ResourcePathLength = localResourcePath.Length;
                                    break;
                                }    
                            }
                            
                        }

                        if (!String.IsNullOrEmpty(localResourcePath))
                        {
                            // "\\srv\docs\a" with share folder "D:\Docs" gives "D:\Docs" + "\a".
                            // Paths on a different share are cut by the same length and come out
                            // wrong.
                            string localPath = localResourcePath + path2.Remove(0, pathLength);
                            _pathList.Add(localPath);
                            logger.Info("{0} => {1}", path2, localPath);
                        }
                        else
                        {
                            // When no share matched, the path is kept in its network form, so the
                            // list keeps the same count and order.
                            logger.Error("Failed to resolve local path for {0}, using network path", path2);
                            _pathList.Add(path2);
                        }
                    }
                }
            }
            else
            {
                _isLocal = true;
                Host = Environment.MachineName;

                var parts = path.Split('\\');
                if (parts.Length > 0)
                {
                    ResourceName = parts[0];
                    ResourceType = ResourceTypes.Drive;
                }
                // For "c:\data" the resource name is "c:" and the length is 2. A path with no
                // backslash (Unix) is the resource whole; a trailing separator is not counted, so
                // its subfolders keep their first letter.
                ResourcePathLength = parts[0].TrimEnd(System.IO.Path.DirectorySeparatorChar).Length;                
            }

            // Get the domain name
            try {
            var query2 = new SelectQuery("Win32_ComputerSystem");

            using (var searcher = new ManagementObjectSearcher(query2))
            {
                foreach (ManagementObject share in searcher.Get())
                {
                    // partofdomain is cast straight to bool, so a missing value would throw here.
                    if (!(bool) share["partofdomain"])
                    {
                        logger.Info("Workgroup: {0} ", share["workgroup"]);
                    }
                    else
                    {
                        logger.Info("Domain: {0} ", share["domain"]);
                    }
                    // The domain property is read even when the machine is not part of a domain,
                    // and the last row returned wins.
                    DomainName = (string) share["domain"];
                }
            }             
            } catch (NotImplementedException) {
                // No WMI here (Mono): the domain of the user the scanner runs as.
                DomainName = Environment.UserDomainName;
            }
            
        }

        /// <summary>
        /// Gets the domain name for this computer
        /// </summary>
        public string DomainName { get; set; }

        /// <summary>
        /// Gets the host target, e.g. 10.10.10.10, localhost, Johns-PC
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// Gets the resource name, e.g. D, C, Documents
        /// </summary>
        public string ResourceName { get; set; }

        /// <summary>
        /// Gets the resource type, see <see cref="ResourceTypes"/>
        /// </summary>
        public ResourceTypes ResourceType { get; set; }

        /// <summary>
        /// Gets the root path length, e.g \\10.10.10.10\D\ is 19 chars long
        /// </summary>
        public int ResourcePathLength { get; private set; }

        /// <summary>
        /// Determines if this is local host, e.g C:\ => true
        /// </summary>
        public bool IsLocal
        {
            get { return _isLocal; }
        }

        /// <summary>
        /// Gets the root path list
        /// </summary>
        public List<string> PathList
        {
            get { return _pathList; }
        }        
    }
}

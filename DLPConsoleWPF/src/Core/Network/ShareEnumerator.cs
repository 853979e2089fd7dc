/*
 * Reads the disk shares of one server and, for each, two sets of permissions: those of the share
 * itself and those of the folder it exposes. The constructor does all the work. NetShareEnum at
 * level 1 lists the shares, and only disk trees go on to ReadShare. ReadShare asks NetShareGetInfo
 * at level 502 for the share's descriptor and reads the folder's access rules over its UNC path.
 * Callers afterwards read GetStatus and enumerate the collected shares. A failure on one share is
 * kept in its Resolved flags instead of stopping the enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.AccessControl;

namespace DLP.Network.ShareEnumerator
{
    /// <summary>
    /// Kind of a share as NetShareEnum reports it; Special marks the administrative shares (C$,
    /// ADMIN$).
    /// </summary>
    public enum ShareType
    {
        Disk,
        /// <summary>
        /// Set when the STYPE_SPECIAL bit is on in the reported type.
        /// </summary>
        Special
    }

    /// <summary>
    /// One disk share of a server with the security descriptors of the share itself and of the
    /// folder it exposes. A descriptor that could not be read has its Resolved flag false; a
    /// resolved null descriptor means no restriction.
    /// </summary>
    public class Share
    {
        public string NetName { get; internal set; }
        public ShareType ShareType { get; internal set; }
        public FileSecurity ShareSD { get; internal set; }
        public bool ShareSDResolved { get; internal set; }
        public FileSecurity ObjectSD { get; internal set; }
        public bool ObjectSDResolved { get; internal set; }
    }

    /// <summary>
    /// The disk shares of one server, read through the Windows network management API when
    /// constructed, with the calling thread's (impersonated) credentials.
    /// </summary>
    public class ShareCollection : IEnumerable<Share>
    {
        /// <summary>
        /// Taken from the return code of the last NetShareEnum call.
        /// </summary>
        public enum Status
        {
            Success,
            AccessDenied,
            ServerUnavailable,
            Offline
        }

        private const int NERR_Success = 0;
        private const int ERROR_ACCESS_DENIED = 5;
        private const int ERROR_BAD_NETPATH = 53;
        private const int ERROR_MORE_DATA = 234;
        private const int ERROR_NETWORK_UNREACHABLE = 1231;
        private const int ERROR_HOST_UNREACHABLE = 1232;
        /// <summary>
        /// The low byte holds the base type and STYPE_SPECIAL is a flag bit above it. For example,
        /// a type of 0x80000000 masks to 0, a disk tree, and has the special bit set, so it becomes
        /// ShareType.Special.
        /// </summary>
        private const uint STYPE_MASK = 0xFF;
        private const uint STYPE_DISKTREE = 0;
        private const uint STYPE_SPECIAL = 0x80000000;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHARE_INFO_1
        {
            public string shi1_netname;
            public uint shi1_type;
            public string shi1_remark;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHARE_INFO_502
        {
            public string shi502_netname;
            public uint shi502_type;
            public string shi502_remark;
            public int shi502_permissions;
            public int shi502_max_uses;
            public int shi502_current_uses;
            public string shi502_path;
            public string shi502_passwd;
            public int shi502_reserved;
            public IntPtr shi502_security_descriptor;
        }

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetShareEnum(string serverName, int level, out IntPtr bufPtr, int prefMaxLen,
            out int entriesRead, out int totalEntries, ref int resumeHandle);

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetShareGetInfo(string serverName, string netName, int level, out IntPtr bufPtr);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buffer);

        [DllImport("advapi32.dll")]
        private static extern int GetSecurityDescriptorLength(IntPtr securityDescriptor);

        private readonly string _server;
        private readonly List<Share> _shares = new List<Share>();
        private readonly Status _status;

        public ShareCollection(string server)
        {
            // Leading backslashes are removed so that "\\srv" and "srv" give the same name;
            // ReadShare adds them back to build the UNC path. The server must not be null.
            _server = server.TrimStart('\\');
            // Enumeration runs here, once, under whatever credentials the constructing thread has
            // at that moment.
            _status = Enumerate();
        }

        public Status GetStatus()
        {
            return _status;
        }

        public IEnumerator<Share> GetEnumerator()
        {
            return _shares.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private Status Enumerate()
        {
            int resume = 0;
            int rc;
            do
            {
                IntPtr buffer;
                int read, total;
                // A prefMaxLen of -1 asks for everything in one buffer. If ERROR_MORE_DATA still
                // comes back, the resume handle carries the position into the next pass of the
                // loop.
                rc = NetShareEnum(_server, 1, out buffer, -1, out read, out total, ref resume);
                if (rc == NERR_Success || rc == ERROR_MORE_DATA)
                {
                    // The entries sit back to back, so entry i starts at buffer + i * size.
                    int size = Marshal.SizeOf(typeof(SHARE_INFO_1));
                    for (int i = 0; i < read; i++)
                    {
                        var info = (SHARE_INFO_1)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + i * size), typeof(SHARE_INFO_1));
                        // Only disk trees are kept. For example, IPC$ with type 0x80000003 masks
                        // to 3 and is skipped.
                        if ((info.shi1_type & STYPE_MASK) == STYPE_DISKTREE)
                            _shares.Add(ReadShare(info.shi1_netname, (info.shi1_type & STYPE_SPECIAL) != 0));
                    }
                    // The string fields were already copied into managed strings by
                    // PtrToStructure, so the buffer can be freed here.
                    NetApiBufferFree(buffer);
                }
            } while (rc == ERROR_MORE_DATA);

            // Only the last return code decides the status. Shares collected in earlier passes
            // stay in the list even if a later pass fails.
            switch (rc)
            {
                case NERR_Success:
                    return Status.Success;
                case ERROR_ACCESS_DENIED:
                    return Status.AccessDenied;
                case ERROR_BAD_NETPATH:
                case ERROR_NETWORK_UNREACHABLE:
                case ERROR_HOST_UNREACHABLE:
                    return Status.Offline;
                default:
                    // Any code not listed above, including failures of the network API itself, is
                    // reported as ServerUnavailable.
                    return Status.ServerUnavailable;
            }
        }

        private Share ReadShare(string netName, bool special)
        {
            var share = new Share { NetName = netName, ShareType = special ? ShareType.Special : ShareType.Disk };

            // The share's own permissions; level 502 needs administrative rights on the server.
            IntPtr buffer;
            // If this call fails, ShareSDResolved stays false and ShareSD stays null. The buffer
            // is freed only on success, because only then was one returned.
            if (NetShareGetInfo(_server, netName, 502, out buffer) == NERR_Success)
            {
                var info = (SHARE_INFO_502)Marshal.PtrToStructure(buffer, typeof(SHARE_INFO_502));
                // With a resolved but null descriptor, ShareSD stays null.
                if (info.shi502_security_descriptor != IntPtr.Zero)
                {
                    var bytes = new byte[GetSecurityDescriptorLength(info.shi502_security_descriptor)];
                    Marshal.Copy(info.shi502_security_descriptor, bytes, 0, bytes.Length);
                    share.ShareSD = new FileSecurity();
                    share.ShareSD.SetSecurityDescriptorBinaryForm(bytes);
                }
                share.ShareSDResolved = true;
                NetApiBufferFree(buffer);
            }

            // The permissions of the shared folder.
            try
            {
                // Only the Access section is read, so owner and group are not requested. Any
                // exception leaves ObjectSDResolved false.
                share.ObjectSD = new FileSecurity(string.Format(@"\\{0}\{1}", _server, netName), AccessControlSections.Access);
                share.ObjectSDResolved = true;
            }
            catch (Exception)
            {
                share.ObjectSDResolved = false;
            }
            return share;
        }
    }
}

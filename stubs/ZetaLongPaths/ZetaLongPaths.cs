// Stand-in for the outside long-path library ZetaLongPaths (not served here): the members that
// the scanner, its common library and the console call, over System.IO.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZetaLongPaths
{
    /// <summary>An I/O failure with the operating system's error code.</summary>
    public class ZlpIOException : IOException
    {
        public ZlpIOException(int nativeErrorCode, string message, Exception inner) : base(message, inner)
        {
            NativeErrorCode = nativeErrorCode;
        }

        public int NativeErrorCode { get; private set; }

        internal static ZlpIOException From(Exception e)
        {
            // Windows codes the callers know: 3 path not found, 5 access denied.
            int code = e is UnauthorizedAccessException ? 5 : e is DirectoryNotFoundException ? 3 : Marshal.GetHRForException(e) & 0xFFFF;
            return new ZlpIOException(code, e.Message, e);
        }
    }

    public class ZlpFileInfo
    {
        private readonly FileInfo _info;

        public ZlpFileInfo(string path)
        {
            _info = new FileInfo(path);
        }

        public static bool IsExists(string path) { return File.Exists(path); }

        public string FullName { get { return _info.FullName; } }
        public string Name { get { return _info.Name; } }
        public string Extension { get { return _info.Extension; } }
        public long Length { get { return _info.Length; } }
        public long GetLength() { return _info.Length; }
        public Native.FileAttributes GetAttributes() { return (Native.FileAttributes)_info.Attributes; }

        /// <summary>True when the file can be opened for reading.</summary>
        public bool CheckAccess()
        {
            try { using (_info.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) return true; }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { return false; }
        }

        public void SetLength(long length)
        {
            using (var stream = _info.Open(FileMode.Open, FileAccess.Write, FileShare.ReadWrite)) stream.SetLength(length);
        }

        public override string ToString() { return FullName; }
    }

    public class ZlpDirectoryInfo
    {
        private readonly DirectoryInfo _info;

        public ZlpDirectoryInfo(string path)
        {
            _info = new DirectoryInfo(path);
        }

        public static bool IsExists(string path) { return Directory.Exists(path); }

        public string FullName { get { return _info.FullName; } }
        public string Name { get { return _info.Name; } }

        public Native.FileAttributes GetAttributes() { return (Native.FileAttributes)_info.Attributes; }

        public ZlpFileInfo[] GetFiles()
        {
            try { return _info.GetFiles().Select(f => new ZlpFileInfo(f.FullName)).ToArray(); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { throw ZlpIOException.From(e); }
        }

        public ZlpDirectoryInfo[] GetDirectories()
        {
            try { return _info.GetDirectories().Select(d => new ZlpDirectoryInfo(d.FullName)).ToArray(); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { throw ZlpIOException.From(e); }
        }

        public override string ToString() { return FullName; }
    }

    public static class ZlpIOHelper
    {
        public static long GetFileLength(string path) { return new FileInfo(path).Length; }

        public static void DeleteDirectory(string path, bool recursive) { Directory.Delete(path, recursive); }
    }

    public static class ZlpPathHelper
    {
        public static string GetExtension(string path) { return Path.GetExtension(path); }
    }
}

namespace ZetaLongPaths.Native
{
    /// <summary>The Win32 file attribute flags (the same values as System.IO's).</summary>
    [Flags]
    public enum FileAttributes
    {
        ReadOnly = 0x1,
        Hidden = 0x2,
        System = 0x4,
        Directory = 0x10,
        Archive = 0x20,
        Normal = 0x80,
        ReparsePoint = 0x400
    }

    /// <summary>
    /// FindFirstFile/FindClose as the library's Win32 wrappers give them. Here the search path's
    /// folder is opened through the C library, so Marshal.GetLastWin32Error carries its error.
    /// </summary>
    public static class PInvokeHelper
    {
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        /// <summary>
        /// Only two of the fields of the Win32 WIN32_FIND_DATA, which also carries file times,
        /// sizes and the short name, so this layout does not match that struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WIN32_FIND_DATA
        {
            public System.IO.FileAttributes dwFileAttributes;
            public string cFileName;
        }

        [DllImport("libc", EntryPoint = "opendir", SetLastError = true)]
        private static extern IntPtr opendir(string name);

        [DllImport("libc", EntryPoint = "closedir")]
        private static extern int closedir(IntPtr dir);

        public static IntPtr FindFirstFile(string fileName, out WIN32_FIND_DATA findData)
        {
            findData = new WIN32_FIND_DATA();
            string dir = fileName.TrimEnd('*', '.', '\\', '/');
            if (dir.Length == 0) dir = "/";
            IntPtr handle = opendir(dir);
            if (handle == IntPtr.Zero)
                return INVALID_HANDLE_VALUE;
            findData.cFileName = ".";
            findData.dwFileAttributes = System.IO.FileAttributes.Directory;
            return handle;
        }

        public static bool FindClose(IntPtr handle)
        {
            return closedir(handle) == 0;
        }
    }
}

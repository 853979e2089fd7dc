/*
 * Forwards a second instance's command line to the main window of any other running process that
 * has the same assembly name. The arguments are joined with newlines, copied as UTF-16 text into
 * unmanaged memory described by CopyDataStruct, sent with SendMessage, and freed once the call
 * returns.
 */
using NLog;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;


namespace DLPConsoleWPF
{
    public class CommandArguments
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Sequential layout mirrors the native copy-data structure: a caller-defined value, a byte
        /// count and a pointer to the data.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CopyDataStruct : IDisposable
        {
            public IntPtr dwData;

            public int cbData;
            public IntPtr lpData;

            /// <summary>
            /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
            /// </summary>
            public void Dispose()
            {
                // Clearing the pointer after freeing makes a second Dispose on the same value a
                // no-op.
                if (lpData != IntPtr.Zero)
                {
                    LocalFree(lpData);
                    lpData = IntPtr.Zero;
                }
            }
        }

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref CopyDataStruct lParam);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr LocalAlloc(int flag, int size);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr LocalFree(IntPtr p);

        private string[] _args = null;

        public CommandArguments(string[] args)
        {
            _args = args;
        }

        private static void SendWMData(IntPtr hwnd, string[] args)
        {
            string strData = (args == null) ? null : string.Join("\n", args);

            CopyDataStruct cds;
            cds.dwData = (IntPtr)1;
            // Byte count includes one extra UTF-16 character; for the arguments "-a" and "b", the
            // joined "-a\nb" has 4 characters, giving (4 + 1) * 2 = 10 bytes.
            cds.cbData = (strData == null) ? 0 : (strData.Length + 1) * 2;
            // The 0x0040 flag requests zero-filled memory, so the extra two bytes not written by
            // Marshal.Copy serve as the string terminator.
            cds.lpData = LocalAlloc(0x0040, cds.cbData);
            if (strData != null)
                Marshal.Copy(strData.ToCharArray(), 0, cds.lpData, strData.Length);

            // SendMessage returns only after the receiving window has processed the message, which
            // is why the buffer can be freed immediately afterwards.
            IntPtr result = SendMessage(hwnd, 0x004A, IntPtr.Zero, ref cds);
            logger.Debug("Sending data result: {0}", result);
            cds.Dispose();
        }

        public static void SendToOtherInstance(string[] args) 
        { 
            string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            Process[] processes = Process.GetProcessesByName(assemblyName);
            
            foreach (Process otherProcess in processes) 
            { 
                // The current process is skipped, as is any match without a main window; every
                // other match receives the arguments.
                if (otherProcess.Id != Process.GetCurrentProcess().Id)
                {
                    IntPtr winHandle = otherProcess.MainWindowHandle; 
                    if (winHandle != IntPtr.Zero) 
                    {
                        logger.Debug("Sending data to process with PID = {0}, HHWN = {1}, args = {2}", otherProcess.Id, winHandle, args == null ? "" : string.Join(" ", args));
                        SendWMData(winHandle, args);
                    }
                }
            } 
        }


    }
}

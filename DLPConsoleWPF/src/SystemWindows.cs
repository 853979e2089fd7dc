using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace DLPConsoleWPF
{
    /// <summary>
    /// Brings a window to the front of the desktop, not only within this program: the main window
    /// is shown without activation and the process may not own the foreground when it loads.
    /// </summary>
    public static class SystemWindows
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public static void GlobalActivate(Window window)
        {
            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;
            window.Activate();
            SetForegroundWindow(new WindowInteropHelper(window).Handle);
        }
    }
}

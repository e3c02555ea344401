/*
 * Brings a process's main window to the front through user32. It looks up the main window handle,
 * restores the window if it is minimized, and then asks for the foreground. It returns false when
 * the process is gone or has no main window.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace PriveLix.VS.Interop
{
    public static class WindowsUtils
    {
        private const int SW_RESTORE = 9;

        public static bool TryFocusMainWindow(int processId)
        {
            IntPtr hwnd;
            try
            {
                using (Process process = Process.GetProcessById(processId))
                    hwnd = process.MainWindowHandle;
            }
            catch (ArgumentException)
            {
                // The process has already exited.
                return false;
            }

            if (hwnd == IntPtr.Zero)
                return false;

            // Restoring first makes a minimized window visible before it is activated.
            if (IsIconic(hwnd))
                ShowWindow(hwnd, SW_RESTORE);
            // Windows may refuse a foreground request, and then this returns false.
            return SetForegroundWindow(hwnd);
        }

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
    }
}

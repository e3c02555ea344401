/*
 * Builds an executor bound to explorer.exe in the Windows folder, resolving that path once at
 * construction and handing it to the base executor.
 */
using System;
using System.IO;
using System.Text;

namespace PriveLix.Utils
{
    public class ExplorerCommandExecutor : ExternalCommandExecutor
    {
        private const int CSIDL_WINDOWS = 36;

        public ExplorerCommandExecutor() : base(GetExplorerPath())
        {
        }

        private static string GetExplorerPath()
        {
            // The 1024-character buffer receives the folder path written by the call below.
            StringBuilder builder = new StringBuilder(1024);
            Win32.SHGetFolderPath(IntPtr.Zero, CSIDL_WINDOWS, IntPtr.Zero, 0, builder);
            return Path.Combine(builder.ToString(), "explorer.exe");
        }
    }
}

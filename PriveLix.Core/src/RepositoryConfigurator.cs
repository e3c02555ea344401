/*
 * Launches an external repository configuration program whose path is read from the registry at
 * construction, first under the current user and then under the local machine. Both run variants
 * pass the main window's handle after /hwnd, and one also passes a quoted URL. Launch failures are
 * rethrown with the executable path in the message.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;

namespace PriveLix.Core
{
    internal class RepositoryConfigurator : IRepositoryConfigurator
    {
        private const string REG_KEY = @"SOFTWARE\PriveLix\PriveLix Repository Configurator";
        private const string VALUE_NAME = "RepoCfgPath";

        private readonly IWin32Window mainWnd;
        private readonly string exePath;

        public RepositoryConfigurator(IWin32Window mainWnd)
        {
            this.mainWnd = mainWnd;
            this.exePath = GetExecutablePath();
        }

        public bool IsInstalled
        {
            // True whenever a registry value was found; the file itself is not checked.
            get { return exePath != null; }
        }

        public void Run()
        {
            RunRepoConf(string.Format("/hwnd {0}", mainWnd.Handle.ToInt64()));
        }

        public void Run(string url)
        {
            // Double quotes become %22 so the URL cannot close the quoted argument early. A null
            // URL becomes an empty quoted argument.
            string quotedUrl = (url ?? string.Empty).Replace("\"", "%22");
            RunRepoConf(string.Format("/hwnd {0} \"{1}\"", mainWnd.Handle.ToInt64(), quotedUrl));
        }

        private void RunRepoConf(string arguments)
        {
            // Disposing the Process object only releases its handle; the started program keeps
            // running.
            using (var process = new Process())
            {
                process.StartInfo.FileName = exePath;
                process.StartInfo.Arguments = arguments;
                try
                {
                    process.Start();
                }
                catch (Exception e)
                {
                    throw new Exception(string.Format("Cannot start '{0}': {1}", exePath, e.Message));
                }
            }
        }

        private static string GetExecutablePath()
        {
            try
            {
                string path = RegistryUtils.RegistryX.ReadRegistryValue(RegistryHive.CurrentUser, REG_KEY, VALUE_NAME, true);
                if (path != null)
                {
                    return path;
                }
                // Consulted only when the current-user value is absent.
                return RegistryUtils.RegistryX.ReadRegistryValue(RegistryHive.LocalMachine, REG_KEY, VALUE_NAME, true);
            }
            catch (Exception e)
            {
                // Registry errors are logged and treated as not installed.
                Utils.Log.ReportException(e);
            }
            return null;
        }
    }
}

/*
 * Message texts shown when TortoiseSVN cannot be used: it is not installed, its version is too
 * old, or its binaries are missing. The first two are phrased as yes/no questions about visiting a
 * download page.
 */
using System;

namespace PriveLix.Core
{
    public static class TortoisePrompts
    {
        public static string IsNotInstalled()
        {
            return "TortoiseSVN is not installed. Do you want to visit download page to get TortoiseSVN distribution?";
        }

        public static string IncorrectVersion(Version installedVersion, Version minimalVersion)
        {
            // Both versions are cut to major and minor by ToString(2). For example, installed
            // 1.7.3 against minimal 1.8.0 reads '1.7' and '1.8'. A null version throws before any
            // text is built.
            return string.Format("Installed version of TortoiseSVN is '{0}'. Minimal required version is '{1}'. Do you want to visit download page to get the appropriate version of TortoiseSVN distribution?",
                installedVersion.ToString(2), minimalVersion.ToString(2));
        }

        public static string CorruptedInstallation()
        {
            return "Unable to find TortoiseSVN binaries. Most likely your TortoiseSVN installation was corrupted during the upgrade to a newer version.\r\n\r\nTo fix the problem you are requested to repair your TortoiseSVN installation. Start the TortoiseSVN installer again and choose the \"Repair\" option.\r\n\r\nAlternatively you could completely uninstall TortoiseSVN from your computer and then re-install it again.";
        }
    }
}

/*
 * Builds the texts shown when TortoiseSVN is missing, older than required, damaged, or too old for
 * a working copy's format; each method only formats its arguments into a fixed sentence.
 */
using System;

namespace PriveLix.Core
{
    public static class TortoiseSvnPrompts
    {
        public static string IsNotInstalled()
        {
            return   @"TortoiseSVN is not installed. Do you want to visit download page to get TortoiseSVN distribution?";
        }

        public static string IncorrectVersion(Version installedVersion, Version minimumVersion)
        {
            // Both versions are cut to major and minor, so an installed 1.14.5 against a minimum
            // 1.10.0 reads '1.14' and '1.10'.
            return string.Format(@"Installed version of TortoiseSVN is '{0}'. Minimal required version is '{1}'. Do you want to visit download page to get the appropriate version of TortoiseSVN distribution?", installedVersion.ToString(2), minimumVersion.ToString(2));
        }

        public static string CorruptedInstallation()
        {
            return "Unable to find TortoiseSVN binaries. Most likely your TortoiseSVN installation was corrupted during the upgrade to a newer version.\r\n" +
                "\r\n" +
                "To fix the problem you are requested to repair your TortoiseSVN installation. Start the TortoiseSVN installer again and choose the \"Repair\" option.\r\n" +
                "\r\n" +
                "Alternatively you could completely uninstall TortoiseSVN from your computer and then re-install it again.";
        }

        /// <summary>
        /// Texts for the dialog asking to update TortoiseSVN before it can use a newer working copy
        /// format: a heading, a body and a button caption.
        /// </summary>
        public static class UpdateRequiredForWCFormat
        {
            public static string MainInstruction()
            {
                return "TortoiseSVN update is required";
            }

            public static string Message(Version minimumVersion, string learnMoreUrl)
            {
                // Unlike IncorrectVersion this prints the full version, and after a blank line the
                // body embeds an anchor element whose target is learnMoreUrl inserted as is.
                return string.Format("You need to install TortoiseSVN version {0} or higher in order to use this working copy.\r\n\r\n<a href=\"{1}\">Learn more about working copy formats</a>", minimumVersion.ToString(), learnMoreUrl);
            }

            public static string DownloadButtonText()
            {
                return "Download TortoiseSVN";
            }
        }
    }
}

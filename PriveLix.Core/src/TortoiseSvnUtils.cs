/*
 * Checks that the installed TortoiseSVN is new enough and, if not, tells the user with a dialog
 * that can open a download page. ValidateInstalledVersion shows exactly one message before
 * returning false: not installed, too old for the requested working-copy format, or below the
 * general minimum. The format check runs first and only when its minimum is stricter than the
 * general one, so the more specific message wins.
 */
using System;
using System.Diagnostics;
using PriveLix.Subversion;
using PriveLix.TSVN;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public static class TortoiseSvnUtils
    {
        public static bool ValidateInstalledVersion(nint hParentWindow, IUIFactory uiFactory, ITortoiseSvnClient tortoiseSvn, WcFormat? maxWcFormat)
        {
            Version? version = tortoiseSvn.GetNewestVersion();
            if (version == null)
            {
                ShowNotInstalledMessage(uiFactory);
                return false;
            }

            Version minimumVersion = TortoiseSvnInfo.MinimumSupportedVersion;
            if (maxWcFormat != null)
            {
                Version minimumVersionForSpecifiedWCFormat = TortoiseSvnInfo.GetMinimumVersionForWCFormat(maxWcFormat.Value);
                // Example: general minimum 1.10, format minimum 1.14, installed 1.12 gives the
                // format message; with a format minimum of 1.9 this check is skipped and the
                // general check decides.
                if (minimumVersionForSpecifiedWCFormat > minimumVersion && version < minimumVersionForSpecifiedWCFormat)
                {
                    ShowUpdateRequiredForWCFormatMessage(hParentWindow, uiFactory, minimumVersionForSpecifiedWCFormat);
                    return false;
                }
            }

            if (version < minimumVersion)
            {
                ShowIncorrectVersionMessage(uiFactory, version, minimumVersion);
                return false;
            }

            return true;
        }

        private static void ShowNotInstalledMessage(IUIFactory uiFactory)
        {
            MessageBoxConstants.Result result = uiFactory.ShowMessageBox(TortoiseSvnPrompts.IsNotInstalled(), MessageBoxConstants.Image.Warning, MessageBoxConstants.Button.OKCancel, MessageBoxConstants.Result.None);
            // The page opens only when the user presses OK; Cancel just closes the box.
            if (result == MessageBoxConstants.Result.OK)
                Process.Start("https://www.vendor.example/go/1075");
        }

        private static void ShowIncorrectVersionMessage(IUIFactory uiFactory, Version installedVersion, Version minimumVersion)
        {
            MessageBoxConstants.Result result = uiFactory.ShowMessageBox(TortoiseSvnPrompts.IncorrectVersion(installedVersion, minimumVersion), MessageBoxConstants.Image.Warning, MessageBoxConstants.Button.OKCancel, MessageBoxConstants.Result.None);
            if (result == MessageBoxConstants.Result.OK)
                Process.Start("https://www.vendor.example/go/1076");
        }
        
        private static void ShowUpdateRequiredForWCFormatMessage(nint hParentWindow, IUIFactory uiFactory, Version minimumVersion)
        {
            string downloadLink = "https://www.vendor.example/go/1077";

            // Themed box owned by the given window; it renders links in its text and can be
            // suppressed by the user.
            ThemedMessageBoxResult result = uiFactory.ShowThemedMessageBox(hParentWindow,
                mainInstruction: TortoiseSvnPrompts.UpdateRequiredForWCFormat.MainInstruction(),
                text: TortoiseSvnPrompts.UpdateRequiredForWCFormat.Message(minimumVersion, "https://www.vendor.example/go/1078"),
                icon: ThemedMessageBoxConstants.Icon.Information,
                commonButtons: ThemedMessageBoxConstants.CommonButton.Close,
                customButtons: new[] { new ThemedMessageBoxButton { Text = TortoiseSvnPrompts.UpdateRequiredForWCFormat.DownloadButtonText() } },
                useLinks: true,
                canBeSuppressed: true);

            // Index 0 is treated as the custom download button; any other result, including Close,
            // does nothing.
            switch (result.ButtonIndex)
            {
                case 0:
                    Process.Start(downloadLink);
                    break;
            }
        }
    }
}

/*
 * Shows a Win32 task dialog with a fixed window title and maps the pressed button back to a
 * result. Show builds a TaskDialog configuration from its arguments: it converts the icon and the
 * common-button flags, adds any custom buttons, and optionally turns on command links and
 * hyperlinks. The returned button ID then becomes either a common button or an index into the
 * caller's custom buttons. When hyperlinks are enabled, a clicked link is opened only if it uses
 * http or https.
 */
using System;
using System.Diagnostics;
using System.Windows;
using PriveLix.Core;
using ExceptionMessageRetriever = PriveLix.Core.ExceptionMessageRetriever;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using static PriveLix.Utils.Win32;
using static PriveLix.VS.Interface.ThemedMessageBoxConstants;

namespace PriveLix.VS
{
    public static class ThemedMessageBox
    {
        /// <summary>
        /// Standard Win32 dialog result IDs that the task dialog returns for its common buttons.
        /// </summary>
        private const int IDOK = 1;
        private const int IDCANCEL = 2;
        private const int IDRETRY = 4;
        private const int IDYES = 6;
        private const int IDNO = 7;
        private const int IDCLOSE = 8;

        public static ThemedMessageBoxResult Show(IntPtr parentWindow,
                                                  string mainInstruction,
                                                  string message,
                                                  Icon icon,
                                                  CommonButton commonButtons,
                                                  ThemedMessageBoxButton[] buttons = null,
                                                  bool useCommandLinks = false,
                                                  bool enableHyperlinks = false)
        {
            var dialogConfig = new TaskDialog.Config()
            {
                Parent = parentWindow,
                WindowTitle = "PriveLix",
                MainInstruction = mainInstruction,
                Content = message,
                MainIcon = ConvertIcon(icon),
                CommonButtons = ConvertCommonButtons(commonButtons),
                Flags = TDF.SIZE_TO_CONTENT | TDF.ALLOW_DIALOG_CANCELLATION | TDF.POSITION_RELATIVE_TO_WINDOW
            };

            if (buttons != null)
            {
                // Null and empty arrays both leave the custom buttons unset.
                if (buttons.Length > 0)
                {
                    dialogConfig.Buttons = new TASKDIALOG_BUTTON[buttons.Length];
                    for (int i = 0; i < buttons.Length; i++)
                    {
                        // Custom IDs start at 10, above every common ID handled below, so the
                        // third button gets ID 12 and maps back to index 2.
                        dialogConfig.Buttons[i].nButtonID = i + 10;
                        dialogConfig.Buttons[i].pszButtonText = buttons[i].Text;
                    }
                }
            }

            if (useCommandLinks)
                dialogConfig.Flags |= TDF.USE_COMMAND_LINKS;

            if (enableHyperlinks)
            {
                dialogConfig.Flags |= TDF.ENABLE_HYPERLINKS;
                // Without both this flag and this callback, the handler below is never invoked.
                dialogConfig.OnHyperlinkClicked = OnThemedMessageBoxHyperlinkClicked;
            }

            TaskDialog.Show(dialogConfig, out int buttonId);
            var result = new ThemedMessageBoxResult();
            switch (buttonId)
            {
                case IDOK:
                    result.Button = ThemedMessageBoxResult.CommonButton.Ok;
                    break;
                case IDYES:
                    result.Button = ThemedMessageBoxResult.CommonButton.Yes;
                    break;
                case IDNO:
                    result.Button = ThemedMessageBoxResult.CommonButton.No;
                    break;
                case IDCANCEL:
                    result.Button = ThemedMessageBoxResult.CommonButton.Cancel;
                    break;
                case IDRETRY:
                    result.Button = ThemedMessageBoxResult.CommonButton.Retry;
                    break;
                case IDCLOSE:
                    result.Button = ThemedMessageBoxResult.CommonButton.Close;
                    break;
                // Any ID not listed above, which includes every custom button, becomes an index by
                // subtracting the base of 10, and Button is not set.
                default:
                    result.ButtonIndex = buttonId - 10;
                    break;
            }

            return result;
        }

        private static void OnThemedMessageBoxHyperlinkClicked(string link)
        {
            try
            {
                // Only http and https links are started, compared case-insensitively; any other
                // link is ignored without feedback.
                if (link.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) ||
                    link.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase))
                {
                    Process.Start(link);
                }
            }
            catch (Exception ex)
            {
                // A failure to start the link is shown in a plain message box rather than thrown
                // back into the dialog callback.
                var errorMessage = ExceptionMessageRetriever.GetMessage(ex);
                MessageBox.Show(errorMessage, "PriveLix", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Any Icon value outside the four mapped ones throws InvalidOperationException, which
        /// makes Show fail before the dialog appears.
        /// </summary>
        private static IntPtr ConvertIcon(Icon icon)
        {
            switch (icon)
            {
                case Icon.Warning:
                    return Win32.TD_WARNING_ICON;
                case Icon.Error:
                    return Win32.TD_ERROR_ICON;
                case Icon.Information:
                    return Win32.TD_INFORMATION_ICON;
                case Icon.Shield:
                    return Win32.TD_SHIELD_ICON;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Each flag set in commonButtons adds its task-dialog counterpart; with none set the
        /// result stays TDCBF.None.
        /// </summary>
        private static TDCBF ConvertCommonButtons(CommonButton commonButtons)
        {
            TDCBF result = TDCBF.None;
            if (commonButtons.HasFlag(CommonButton.Ok))
                result |= TDCBF.OK;
            if (commonButtons.HasFlag(CommonButton.Cancel))
                result |= TDCBF.CANCEL;
            if (commonButtons.HasFlag(CommonButton.Yes))
                result |= TDCBF.YES;
            if (commonButtons.HasFlag(CommonButton.No))
                result |= TDCBF.NO;
            if (commonButtons.HasFlag(CommonButton.Retry))
                result |= TDCBF.RETRY;
            if (commonButtons.HasFlag(CommonButton.Close))
                result |= TDCBF.CLOSE;

            return result;
        }
    }
}

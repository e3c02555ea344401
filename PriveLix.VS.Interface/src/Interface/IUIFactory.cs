/*
 * Pairs each dialog's view model with a create method for its view, which the caller shows with
 * ShowModal. It also shows message boxes directly and returns the button chosen.
 */
using System;

namespace PriveLix.VS.Interface
{
    // The host's dialogs and message boxes, as the Core opens them.
    public interface IUIFactory
    {
        /// <summary>
        /// The returned view is IDisposable, so the caller disposes it; the left and right contents
        /// are passed in as plain strings.
        /// </summary>
        IQuickCommitView CreateQuickCommitView(IQuickCommitViewModel viewModel, string documentPath, ITextView textView, string leftContents, string rightContents);

        IDialogView CreatePromptCredentialsView(IPromptCredentialsViewModel viewModel);

        IDialogView CreateSSLServerTrustView(ISSLServerTrustViewModel viewModel);

        IDialogView CreateConfigureWcRootView(IConfigureWcRootViewModel viewModel);

        IDialogView CreateAboutView(IAboutViewModel viewModel);

        IDialogView CreateLicenseInformationView(ILicenseInformationViewModel viewModel);

        IDialogView CreateEnterLicenseView(IEnterLicenseViewModel viewModel);

        IDialogView CreateSwitchView(ISwitchViewModel viewModel);

        IDialogView CreateWcConflictView(IWcConflictViewModel viewModel);

        /// <summary>
        /// Unlike the other create methods, this returns a view with Close, so the caller can end
        /// the dialog itself.
        /// </summary>
        IOperationStatusView CreateOperationStatusView(IOperationStatusViewModel viewModel);

        IDialogView CreateGetSolutionView(IGetSolutionContentViewModel viewModel);

        IDialogView CreateSelectSolutionView(ISelectSolutionViewModel viewModel);

        /// <summary>
        /// With only text given, this shows an information box with an OK button and no preselected
        /// result.
        /// </summary>
        MessageBoxConstants.Result ShowMessageBox(string text,
            MessageBoxConstants.Image image = MessageBoxConstants.Image.Information,
            MessageBoxConstants.Button button = MessageBoxConstants.Button.OK,
            MessageBoxConstants.Result defaultResult = MessageBoxConstants.Result.None);

        void ShowEnhancedMessageBox(string message, VsIcon icon, string linkHref);

        void ShowOutdatedLicenseMessageBox(string linkHref);

        /// <summary>
        /// Custom buttons, links and suppression are off unless passed; the rest of the arguments
        /// are required.
        /// </summary>
        ThemedMessageBoxResult ShowThemedMessageBox(
            IntPtr parentWindow,
            string mainInstruction,
            string text,
            ThemedMessageBoxConstants.Icon icon,
            ThemedMessageBoxConstants.CommonButton commonButtons,
            ThemedMessageBoxButton[] customButtons = null,
            bool useLinks = false,
            bool canBeSuppressed = false);
    }
}

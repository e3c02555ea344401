/*
 * Implements IUIFactory by turning each request from the core into a concrete view, mostly through
 * each view type's static Create method. Where a view needs Visual Studio context, it adds it from
 * the injected Services: the component model, running document table and service provider for the
 * quick-commit view, and the shell's dialog owner window for the status view. The message-box
 * methods translate the interface's own enums into WPF MessageBox types and back, so callers never
 * touch WPF types directly. No state is kept between calls besides the Services reference.
 */
using System.Windows;
using Microsoft.VisualStudio.Workspace;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    // This class is used to provide access to PriveLix Shell dialogs,
    // exposed through the interface, to the PriveLix.Core assembly.
    public class UIFactory : IUIFactory
    {
        /// <summary>
        /// Source of shell services handed to views; only the quick-commit view and the status view
        /// read from it.
        /// </summary>
        private readonly Services services;

        public UIFactory(Services services)
        {
            this.services = services;
        }

        /// <summary>
        /// The text view arrives through the interface type. Its Internal object is expected to be
        /// the native IVsTextView, and the cast throws InvalidCastException if it is anything else,
        /// before any view is built.
        /// </summary>
        public IQuickCommitView CreateQuickCommitView(
            IQuickCommitViewModel viewModel,
            string documentPath,
            ITextView textView,
            string leftContents,
            string rightContents)
        {
            // Both the wired text manager's TextView and the newer TextViewAdapter hold the IVsTextView as Internal.
            var vsTextView = (Microsoft.VisualStudio.TextManager.Interop.IVsTextView)textView.Internal;
            return QuickCommitView.Create(viewModel, documentPath, vsTextView, leftContents, rightContents, services.ComponentModel, services.RunningDocumentTable, services.ServiceProvider);
        }

        public IDialogView CreatePromptCredentialsView(IPromptCredentialsViewModel viewModel)
        {
            return PromptCredentialsView.Create(viewModel);
        }

        public IDialogView CreateSSLServerTrustView(ISSLServerTrustViewModel viewModel)
        {
            return SSLServerTrustView.Create(viewModel);
        }

        public IDialogView CreateConfigureWcRootView(IConfigureWcRootViewModel viewModel)
        {
            return ConfigureWcRootView.Create(viewModel);
        }

        public IDialogView CreateAboutView(IAboutViewModel viewModel)
        {
            return AboutView.Create(viewModel);
        }

        public IDialogView CreateLicenseInformationView(ILicenseInformationViewModel viewModel)
        {
            return LicenseInformationView.Create(viewModel);
        }

        public IDialogView CreateEnterLicenseView(IEnterLicenseViewModel viewModel)
        {
            return EnterLicenseView.Create(viewModel, null);
        }

        public IDialogView CreateSwitchView(ISwitchViewModel viewModel)
        {
            return SwitchView.Create(viewModel);
        }

        public IDialogView CreateWcConflictView(IWcConflictViewModel viewModel)
        {
            // Unlike the other dialogs, this one is built with its constructor rather than a
            // static Create method.
            return new SwitchConflictView(viewModel);
        }

        public IOperationStatusView CreateOperationStatusView(IOperationStatusViewModel viewModel)
        {
            return OperationStatusView.Create(viewModel);
        }

        public IDialogView CreateGetSolutionView(IGetSolutionContentViewModel viewModel)
        {
            // Wizard receives an async factory rather than a ready view model, so the
            // GetSolutionWizardViewModel wrapping the incoming view model is created only when
            // Wizard runs the factory. The lambda awaits nothing and completes synchronously.
            return Wizard.Create(async () => new GetSolutionWizardViewModel(viewModel));
        }

        public IDialogView CreateSelectSolutionView(ISelectSolutionViewModel viewModel)
        {
            return SelectSolutionView.Create(viewModel);
        }

        public ITortoiseSvnRunningView CreateTortoiseSvnStatusView(ITortoiseSvnRunningViewModel viewModel)
        {
            var uiShell = services.UIShell;
            nint ownerHWND;
            // The shell's dialog owner window becomes the parent of the status view. A failed
            // HRESULT throws here, so no view is created without an owner handle.
            var lastError = uiShell.GetDialogOwnerHwnd(out ownerHWND);
            Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(lastError);
            return TortoiseSvnStatusView.Create(viewModel, ownerHWND);
        }

        /// <summary>
        /// Each of the three input enums is mapped in its own switch, and any value without a case
        /// throws InvalidOperationException before anything is shown. For example, Warning with
        /// YesNo and default No shows an exclamation icon with Yes and No buttons, with No
        /// preselected.
        /// </summary>
        public MessageBoxConstants.Result ShowMessageBox(string text, MessageBoxConstants.Image image, MessageBoxConstants.Button button, MessageBoxConstants.Result defaultResult)
        {
            MessageBoxImage messageBoxImage;
            switch (image)
            {
                // Critical uses Hand, the WPF error icon.
                case MessageBoxConstants.Image.Critical:
                    messageBoxImage = MessageBoxImage.Hand;
                    break;

                case MessageBoxConstants.Image.Warning:
                    messageBoxImage = MessageBoxImage.Exclamation;
                    break;

                case MessageBoxConstants.Image.Information:
                    messageBoxImage = MessageBoxImage.Information;
                    break;

                default:
                    throw new System.InvalidOperationException();
            }

            MessageBoxButton messageBoxButtons;
            switch (button)
            {
                case MessageBoxConstants.Button.OK:
                    messageBoxButtons = MessageBoxButton.OK;
                    break;

                case MessageBoxConstants.Button.OKCancel:
                    messageBoxButtons = MessageBoxButton.OKCancel;
                    break;

                case MessageBoxConstants.Button.YesNoCancel:
                    messageBoxButtons = MessageBoxButton.YesNoCancel;
                    break;

                case MessageBoxConstants.Button.YesNo:
                    messageBoxButtons = MessageBoxButton.YesNo;
                    break;

                default:
                    throw new System.InvalidOperationException();
            }

            MessageBoxResult messageBoxDefaultResult;
            switch (defaultResult)
            {
                case MessageBoxConstants.Result.None:
                    messageBoxDefaultResult = MessageBoxResult.None;
                    break;

                case MessageBoxConstants.Result.OK:
                    messageBoxDefaultResult = MessageBoxResult.OK;
                    break;

                case MessageBoxConstants.Result.Cancel:
                    messageBoxDefaultResult = MessageBoxResult.Cancel;
                    break;

                case MessageBoxConstants.Result.Yes:
                    messageBoxDefaultResult = MessageBoxResult.Yes;
                    break;

                case MessageBoxConstants.Result.No:
                    messageBoxDefaultResult = MessageBoxResult.No;
                    break;

                default:
                    throw new System.InvalidOperationException();
            }

            // MessageBox.Show blocks until the user closes the box, and the caption is the same
            // fixed string for every message.
            var result = MessageBox.Show(text, "PriveLix", messageBoxButtons, messageBoxImage, messageBoxDefaultResult);

            // The WPF result is mapped back to the interface enum. A result outside these five
            // throws rather than being guessed.
            switch (result)
            {
                case MessageBoxResult.None:
                    return MessageBoxConstants.Result.None;
                case MessageBoxResult.OK:
                    return MessageBoxConstants.Result.OK;
                case MessageBoxResult.Cancel:
                    return MessageBoxConstants.Result.Cancel;
                case MessageBoxResult.Yes:
                    return MessageBoxConstants.Result.Yes;
                case MessageBoxResult.No:
                    return MessageBoxConstants.Result.No;
                default:
                    throw new System.InvalidOperationException();
            }
        }

        public void ShowEnhancedMessageBox(string message, VsIcon icon, string linkHref)
        {
            // The icon is converted to an image moniker for the view. ShowModal blocks the caller
            // until the view closes, and its return value is not used.
            var view = new EnhancedMessageBoxView(message, icon.GetImageMoniker(), linkHref);
            view.ShowModal();
        }

        public void ShowOutdatedLicenseMessageBox(string linkHref)
        {
            var view = new OutdatedLicenseMessageBoxView(linkHref);
            view.ShowModal();
        }

        public ThemedMessageBoxResult ShowThemedMessageBox(
            nint parentWindow,
            string mainInstruction,
            string message,
            ThemedMessageBoxConstants.Icon icon,
            ThemedMessageBoxConstants.CommonButton commonButtons,
            ThemedMessageBoxButton[] buttons,
            bool useCommandLinks,
            bool enableHyperlinks)
        {
            // Pure pass-through: every argument, including the caller-supplied parent window
            // handle, goes unchanged to ThemedMessageBox.Show, and its result is returned as is.
            return ThemedMessageBox.Show(parentWindow, mainInstruction, message, icon, commonButtons, buttons, useCommandLinks, enableHyperlinks);
        }
    }
}

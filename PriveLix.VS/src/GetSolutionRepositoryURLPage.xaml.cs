/*
 * Code-behind for a wizard page where the user enters a repository URL for getting a solution.
 * Validate runs the view model's asynchronous URL check behind a modal, cancellable status dialog
 * and blocks until that check ends. A GetSolutionRepositoryURLException becomes a reason-specific
 * error message, focus back on the URL box and an OperationCanceledException, while any other
 * exception propagates unchanged. The two click handlers pass work to the view model or to
 * Process.Start and report failures instead of letting them escape the handler.
 */
using Microsoft.VisualStudio.Shell;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;
using PriveLix.Core;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    internal sealed partial class GetSolutionRepositoryURLPage : WizardPage
    {
        private readonly IGetSolutionContentViewModel contentViewModel;

        public GetSolutionRepositoryURLPage(GetSolutionWizardViewModel viewModel) : base(viewModel)
        {
            this.contentViewModel = viewModel.ContentViewModel;

            InitializeComponent();
        }

        protected override void Validate()
        {
            try
            {
                // The status view model is disposed once WaitModal returns or throws; WaitModal
                // rethrows the check's own exception, which is what lets the catch below see it.
                using (var operationStatusViewModel = new OperationStatusViewModel("Get Solution from Subversion", true, "Cancelling..."))
                {
                    var task = this.contentViewModel.CheckRepositoryUrlAsync(operationStatusViewModel);
                    OperationStatusUtils.WaitModal(task, operationStatusViewModel);
                }
            }
            catch (GetSolutionRepositoryURLException ex)
            {
                // The missing-URL case uses a plain WPF message box owned by the parent window;
                // the other cases use the task-dialog box, which needs a Win32 handle obtained
                // through WindowInteropHelper.
                if (ex.Reason == GetSolutionRepositoryURLExceptionReason.NoUrl)
                {
                    MessageBox.Show(
                        this.ParentWindow,
                        ExceptionMessageRetriever.GetMessage(ex), "PriveLix",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else if (ex.Reason == GetSolutionRepositoryURLExceptionReason.File)
                {
                    ThemedMessageBox.Show(
                        new WindowInteropHelper(this.ParentWindow).Handle,
                        "Invalid repository URL", "The repository path points to a file.\r\n\r\nPlease provide a URL to an existing folder in the repository.",
                        ThemedMessageBoxConstants.Icon.Error, ThemedMessageBoxConstants.CommonButton.Ok);
                }
                else if (ex.Reason == GetSolutionRepositoryURLExceptionReason.DoesNotExist)
                {
                    ThemedMessageBox.Show(
                        new WindowInteropHelper(this.ParentWindow).Handle,
                        "Invalid repository URL", "The repository path does not exist.\r\n\r\nPlease provide a URL to an existing folder in the repository.",
                        ThemedMessageBoxConstants.Icon.Error, ThemedMessageBoxConstants.CommonButton.Ok);
                }
                else if (ex.Reason == GetSolutionRepositoryURLExceptionReason.Error)
                {
                    // Here the main instruction names the URL that was checked, and the body
                    // carries the exception's message.
                    var text = string.Format("Cannot check the repository URL '{0}'", this.contentViewModel.RepositoryUrl);
                    ThemedMessageBox.Show(
                        new WindowInteropHelper(this.ParentWindow).Handle,
                        text, ExceptionMessageRetriever.GetMessage(ex),
                        ThemedMessageBoxConstants.Icon.Error, ThemedMessageBoxConstants.CommonButton.Ok);
                }

                // Reached for every reason, including one not matched above, which shows no
                // message but still refocuses the box and cancels.
                ctlRepositoryURL.Focus();
                throw new OperationCanceledException();
            }
        }

        private void BrowseRepository_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.contentViewModel.BrowseRepository();
            }
            catch (Exception ex)
            {
                ErrorUtils.ReportException(this.ParentWindow, ex);
            }
        }

        private void LearnMore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(this.contentViewModel.RepositoryUrlLink);
            }
            catch (Exception ex)
            {
                ErrorUtils.ReportException(this.ParentWindow, ex);
            }
        }
    }
}

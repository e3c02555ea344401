/*
 * Backs the wizard page where the user picks the solution's name and location, turning validation
 * failures from the content view model into message boxes. Validate asks the view model to check
 * the folder. The failure reason picks the message and the text box to focus. For a missing or
 * non-empty folder the user may accept it, and the folder is then set again through SetWcRoot. The
 * browse and learn-more handlers show any exception in an error dialog instead of letting it
 * escape.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using PriveLix.Core;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    internal sealed partial class GetSolutionWcLocationPage : WizardPage
    {
        /// <summary>
        /// Taken from the wizard view model, so this page reads and writes folder state through the
        /// same object the other pages use.
        /// </summary>
        private readonly IGetSolutionContentViewModel contentViewModel;

        public GetSolutionWcLocationPage(GetSolutionWizardViewModel viewModel)
            : base(viewModel)
        {
            this.contentViewModel = viewModel.ContentViewModel;

            InitializeComponent();
        }

        /// <summary>
        /// Only GetSolutionWcRootException is handled here; any other exception from ValidateWcRoot
        /// passes out unchanged.
        /// </summary>
        protected override void Validate()
        {
            try
            {
                this.contentViewModel.ValidateWcRoot();
            }
            catch (GetSolutionWcRootException ex)
            {
                // Becomes true only when the user answers Yes to the does-not-exist or not-empty
                // prompt. Every other reason, including one not listed below, ends in
                // OperationCanceledException.
                bool overwrite = false;

                if (ex.Reason == GetSolutionWcRootExceptionReason.NoName)
                {
                    MessageBox.Show(this.ParentWindow, ExceptionMessageRetriever.GetMessage(ex), "PriveLix", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.tbName.Focus();
                }
                else if (ex.Reason == GetSolutionWcRootExceptionReason.NoLocation)
                {
                    MessageBox.Show(this.ParentWindow, ExceptionMessageRetriever.GetMessage(ex), "PriveLix", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.tbLocation.Focus();
                }
                else if (ex.Reason == GetSolutionWcRootExceptionReason.InvalidPath)
                {
                    MessageBox.Show(this.ParentWindow, ExceptionMessageRetriever.GetMessage(ex), "PriveLix", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.tbLocation.Focus();
                }
                else if (ex.Reason == GetSolutionWcRootExceptionReason.File)
                {
                    // Unlike the three reasons above, this text comes from a prompt rather than
                    // from the exception message.
                    MessageBox.Show(this.ParentWindow, GetSolutionPrompts.WcRootIsAFile(), "PriveLix", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.tbLocation.Focus();
                }
                else if (ex.Reason == GetSolutionWcRootExceptionReason.DoesNotExist)
                {
                    MessageBoxResult r = MessageBox.Show(this.ParentWindow, GetSolutionPrompts.WcRootDoesNotExist(), "PriveLix", MessageBoxButton.YesNo, MessageBoxImage.Information);
                    if (r == MessageBoxResult.Yes)
                    {
                        overwrite = true;
                    }
                    else
                    {
                        this.tbLocation.Focus();
                    }
                }
                else if (ex.Reason == GetSolutionWcRootExceptionReason.NotEmpty)
                {
                    MessageBoxResult r = MessageBox.Show(this.ParentWindow, GetSolutionPrompts.WcRootIsNotEmpty(), "PriveLix", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    if (r == MessageBoxResult.Yes)
                    {
                        overwrite = true;
                    }
                    else
                    {
                        this.tbLocation.Focus();
                    }
                }

                if (overwrite)
                {
                    // Once the user has accepted the folder, stores the same name and location
                    // again with the third argument true.
                    this.contentViewModel.SetWcRoot(this.contentViewModel.SolutionName, this.contentViewModel.SolutionLocation, true);
                }
                else
                {
                    // Reached after an error message or a No answer, so the caller of Validate
                    // sees the check as cancelled.
                    throw new System.OperationCanceledException();
                }
            }
        }

        private void BrowseLocationBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The folder dialog gets the wizard window's native handle, so it opens owned by
                // that window.
                this.contentViewModel.BrowseLocation(new WindowInteropHelper(this.ParentWindow).Handle);
            }
            catch (System.Exception ex)
            {
                ErrorUtils.ReportException(this.ParentWindow, ex);
            }
        }

        private void LearnMore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the view model's link through the shell; any failure is shown in an error
                // dialog.
                System.Diagnostics.Process.Start(this.contentViewModel.WorkingCopyLocationLink);
            }
            catch (System.Exception ex)
            {
                ErrorUtils.ReportException(this.ParentWindow, ex);
            }
        }
    }
}

/*
 * Backs the wizard page for working-copy settings; its only logic opens the content view model's
 * help link through the shell and shows any failure in an error dialog owned by the wizard window.
 */
using System.Windows;

namespace PriveLix.VS
{
    internal sealed partial class GetSolutionWcSettingsPage : WizardPage
    {
        private readonly PriveLix.VS.Interface.IGetSolutionContentViewModel contentViewModel;

        public GetSolutionWcSettingsPage(GetSolutionWizardViewModel viewModel)
            : base(viewModel)
        {
            this.contentViewModel = viewModel.ContentViewModel;

            InitializeComponent();
        }

        private void LearnMore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(this.contentViewModel.WorkingCopySettingsLink);
            }
            catch (System.Exception ex)
            {
                ErrorUtils.ReportException(this.ParentWindow, ex);
            }
        }
    }
}

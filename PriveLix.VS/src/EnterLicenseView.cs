/*
 * Modal dialog for entering a license, bound to an IEnterLicenseViewModel. The OK button asks the
 * view model to apply the license and closes the window only when that returns true. An exception
 * is shown in a message box and leaves the dialog open for another try.
 */
using System;
using System.Windows;
using Microsoft.VisualStudio.PlatformUI;
using PriveLix.Core;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public partial class EnterLicenseView : DialogWindow, IDialogView
    {
        public static IDialogView Create(IEnterLicenseViewModel viewModel, Window parent)
        {
            return new EnterLicenseView(viewModel, parent);
        }

        private readonly IEnterLicenseViewModel viewModel;

        private EnterLicenseView(IEnterLicenseViewModel viewModel, Window parent)
        {
            this.viewModel = viewModel;

            // A null parent leaves Owner unset, so the dialog then has no owning window.
            if (parent != null)
                this.Owner = parent;

            this.DataContext = viewModel;

            this.InitializeComponent();
        }

        private void OnOkBtnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // A false result keeps the dialog open, and this view shows no message of its own.
                if (this.viewModel.ApplyLicense())
                    this.Close();
            }
            catch (Exception exception)
            {
                var message = ExceptionMessageRetriever.GetMessage(exception);

                MessageBox.Show(this,
                    message,
                    "PriveLix",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        void IDialogView.ShowModal()
        {
            this.ShowModal();
        }
    }
}

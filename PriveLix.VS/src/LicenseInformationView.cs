/*
 * Dialog that shows license details from an ILicenseInformationViewModel. Two of its buttons open
 * a link from the view model through Process.Start. One asks the view model to get a license. The
 * fourth opens EnterLicenseView as a modal child owned by this window, built from a view model
 * that this view model creates. Every handler catches all exceptions and shows the message in an
 * error box owned by this dialog.
 */
using System;
using System.Windows;
using Microsoft.VisualStudio.PlatformUI;
using PriveLix.Core;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public partial class LicenseInformationView : DialogWindow, IDialogView
    {
        public static IDialogView Create(ILicenseInformationViewModel viewModel)
        {
            return new LicenseInformationView(viewModel);
        }

        private readonly ILicenseInformationViewModel viewModel;

        private LicenseInformationView(ILicenseInformationViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.DataContext = viewModel;

            this.InitializeComponent();
        }

        void IDialogView.ShowModal()
        {
            this.ShowModal();
        }

        private void OnVoteForUsClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The link is read from the view model at click time, so each click uses the
                // current value.
                System.Diagnostics.Process.Start(this.viewModel.VoteForUsLink);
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

        private void OnCommunityLicenseWarningClick(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(this.viewModel.CommunityLicenseWarningLink);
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

        private void OnGetLicenseClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Getting a license happens entirely inside the view model; this view only reports
                // the exceptions it throws.
                this.viewModel.GetLicense();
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

        private void OnEnterLicenseClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var viewModel = this.viewModel.CreateEnterLicenseViewModel();
                // Passing this window makes it the Owner of the entry dialog. ShowModal returns
                // only after that dialog closes, and exceptions it lets through land in the catch
                // below.
                var view = EnterLicenseView.Create(viewModel, this);
                view.ShowModal();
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
    }
}

/*
 * A modal dialog that asks the user whether to trust a server certificate, bound to its view
 * model. Clicking Accept is the only way to set Accepted to true, and any other way of closing
 * leaves it unchanged. The more-information button opens the view model's link.
 */
using System;
using System.Diagnostics;
using System.Windows;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    /// <summary>
    /// Asks whether to trust the server certificate that the view model describes.
    /// </summary>
    public partial class SSLServerTrustView : IDialogView
    {
        private readonly ISSLServerTrustViewModel viewModel;

        public static IDialogView Create(ISSLServerTrustViewModel viewModel)
        {
            return new SSLServerTrustView(viewModel);
        }

        private SSLServerTrustView(ISSLServerTrustViewModel viewModel)
        {
            this.viewModel = viewModel;
            // The DataContext is set before InitializeComponent, so the XAML bindings resolve
            // against the view model as soon as they load.
            DataContext = viewModel;

            InitializeComponent();
        }

        void IDialogView.ShowModal()
        {
            ShowModal();
        }

        private void MoreInformation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // This opens the link with its default handler. Any failure is reported, and the
                // dialog stays open.
                Process.Start(viewModel.MoreInformationLink);
            }
            catch (Exception ex)
            {
                ErrorUtils.ReportException(this, ex);
            }
        }

        private void AcceptBtn_Click(object sender, RoutedEventArgs e)
        {
            // This is set before Close, so the caller reads the answer once ShowModal returns.
            viewModel.Accepted = true;
            Close();
        }
    }
}

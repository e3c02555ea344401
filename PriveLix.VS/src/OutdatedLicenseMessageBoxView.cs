/*
 * Dialog about an outdated license, with a link whose address comes from the constructor. Clicking
 * the link passes the address to Process.Start, and any exception is shown in an error box owned
 * by this dialog.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.VisualStudio.PlatformUI;
using PriveLix.Core;

namespace PriveLix.VS
{
    public partial class OutdatedLicenseMessageBoxView : DialogWindow
    {
        private readonly string linkHref;

        public OutdatedLicenseMessageBoxView(string linkHref)
        {
            this.InitializeComponent();

            // The address is stored after InitializeComponent and is read only when the link is
            // clicked.
            this.linkHref = linkHref;
        }

        private void OnLinkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(this.linkHref);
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

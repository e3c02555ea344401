/*
 * Message dialog that shows text, an icon chosen by image moniker and, when a link address is
 * given, a clickable link. Clicking the link passes the address to Process.Start, and any failure
 * is shown in an error box owned by this dialog.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.VisualStudio.Imaging.Interop;
using Microsoft.VisualStudio.PlatformUI;
using PriveLix.Core;

namespace PriveLix.VS
{
    public partial class EnhancedMessageBoxView : DialogWindow
    {
        private readonly string linkHref;
        public EnhancedMessageBoxView(string message, ImageMoniker iconMoniker, string linkHref = null)
        {
            // This call must run first, because ctlText, ctlIcon and ctlLink are created by the
            // markup it loads.
            this.InitializeComponent();
            
            this.ctlText.Text = message;
            this.ctlIcon.Moniker = iconMoniker;

            // Only null hides the link; an empty string still shows it.
            if (linkHref != null)
            {
                this.linkHref = linkHref;
                this.ctlLink.Visibility = Visibility.Visible;
            }
            else
            {
                this.ctlLink.Visibility = Visibility.Collapsed;
            }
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

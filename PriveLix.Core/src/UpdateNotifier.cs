/*
 * Puts an information icon in the notification area as soon as it is constructed; clicking it asks
 * whether to download the given version and, on Yes, starts the URL through the shell. Dispose
 * hides and frees the icon.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public class UpdateNotifier : IDisposable
    {
        private NotifyIcon icon;
        private Version version;
        private string url;

        public UpdateNotifier(Version version, string url)
        {
            this.version = version;
            this.url = url;

            icon = new NotifyIcon();
            icon.Text = "New version of PriveLix is available.";
            icon.Icon = SystemIcons.Information;
            icon.Visible = true;
            icon.Click += OnClick;
        }

        public void Dispose()
        {
            if (icon != null)
            {
                // Hiding first removes the icon from the tray; Dispose can run more than once,
                // since the icon is then null.
                icon.Visible = false;
                icon.Dispose();
                icon = null;
            }
        }

        private void OnClick(object sender, EventArgs e)
        {
            String message = String.Format("PriveLix {0} is available. Would you like to download it?", version);
            if (MessageBox.Show(message, "PriveLix", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                System.Diagnostics.Process.Start(url);
            }
        }
    }
}

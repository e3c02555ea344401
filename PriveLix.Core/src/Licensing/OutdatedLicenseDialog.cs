/*
 * Fixed-size notice for a license key that is not valid for this product version; clicking the
 * link in its message opens the upgrade page.
 */
using System.Diagnostics;
using System.Windows.Forms;
using PriveLix.Core;
using PriveLix.UI;

namespace PriveLix.Core.Licensing
{
    public partial class OutdatedLicenseDialog : Form
    {
        public OutdatedLicenseDialog()
        {
            InitializeComponent();
        }

        private void lblMessage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(SiteLinks.UpgradeOutdatedLicenseUrl);
        }
    }
}

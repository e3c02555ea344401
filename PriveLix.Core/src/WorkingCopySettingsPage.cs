using System.Diagnostics;

namespace PriveLix.Core
{
    /// <summary>
    /// This user control allows tuning additional working copy
    /// aspects, like storing the pristine copies locally.
    /// </summary>
    public partial class WorkingCopySettingsPage : BasePage, IWizardPage
    {
        /// <summary>
        /// Creates a new <see cref="WorkingCopySettingsPage"/>.
        /// </summary>
        public WorkingCopySettingsPage()
        {
            InitializeComponent();
        }

        public string PageCaption => "Working Copy Settings";

        public string PageDescription => "Specify settings of the working copy.";

        public string NextButtonCaption => "&Next >";

        public bool WcStorePristine => cbWcStorePristine.Checked;

        private void LinkLearnMore_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("https://www.vendor.example/go/1074");
        }
    }
}

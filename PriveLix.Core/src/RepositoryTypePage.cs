/*
 * Wizard page that asks whether the solution goes into a new local Subversion repository or an
 * existing one, using two radio buttons with a hint label under each. CreateNewRepo reads the
 * new-repository button, and its setter writes both buttons so that exactly one is checked. The
 * designer code checks the new-repository option by default.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PriveLix.Core
{
    public class RepositoryTypePage : BasePage, IWizardPage
    {
        private RadioButton rbAddToExistingRepo;
        private RadioButton rbAddToNewRepo;
        private Label lblNewRepoHint;
        private Label lblExistingRepoHint;

        private System.ComponentModel.Container components = null;

        public string PageCaption { get { return "New or Existing Repository"; } }
        public string PageDescription { get { return "The wizard needs to know URL of repository."; } }
        public string NextButtonCaption { get { return "&Next >"; } }

        public RepositoryTypePage()
        {
            InitializeComponent();
        }

        public bool CreateNewRepo
        {
            get { return this.rbAddToNewRepo.Checked; }
            set
            {
                this.rbAddToNewRepo.Checked = value;
                this.rbAddToExistingRepo.Checked = ! value;
            }
        }

        /// <summary>
        /// The designer container is disposed only on an explicit Dispose call, not from a
        /// finalizer.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
					components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		private void InitializeComponent()
		{
			this.rbAddToExistingRepo = new System.Windows.Forms.RadioButton();
			this.rbAddToNewRepo = new System.Windows.Forms.RadioButton();
			this.lblNewRepoHint = new System.Windows.Forms.Label();
			this.lblExistingRepoHint = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// rbAddToExistingRepo
			// 
			this.rbAddToExistingRepo.Location = new System.Drawing.Point(16, 58);
			this.rbAddToExistingRepo.Name = "rbAddToExistingRepo";
			this.rbAddToExistingRepo.Size = new System.Drawing.Size(392, 17);
			this.rbAddToExistingRepo.TabIndex = 2;
			this.rbAddToExistingRepo.Text = "&Existing Repository";
			// 
			// rbAddToNewRepo
			// 
			this.rbAddToNewRepo.Checked = true;
			this.rbAddToNewRepo.Location = new System.Drawing.Point(16, 16);
			this.rbAddToNewRepo.Name = "rbAddToNewRepo";
			this.rbAddToNewRepo.Size = new System.Drawing.Size(392, 17);
			this.rbAddToNewRepo.TabIndex = 0;
			this.rbAddToNewRepo.TabStop = true;
			this.rbAddToNewRepo.Text = "Ne&w Repository";
			// 
			// lblNewRepoHint
			// 
			this.lblNewRepoHint.Location = new System.Drawing.Point(32, 36);
			this.lblNewRepoHint.Name = "lblNewRepoHint";
			this.lblNewRepoHint.Size = new System.Drawing.Size(416, 16);
			this.lblNewRepoHint.TabIndex = 1;
			this.lblNewRepoHint.Text = "New local Subversion repository will be created.";
			// 
			// lblExistingRepoHint
			// 
			this.lblExistingRepoHint.Location = new System.Drawing.Point(32, 78);
			this.lblExistingRepoHint.Name = "lblExistingRepoHint";
			this.lblExistingRepoHint.Size = new System.Drawing.Size(416, 16);
			this.lblExistingRepoHint.TabIndex = 3;
			this.lblExistingRepoHint.Text = "Solution will be added to existing Subversion repository.";
			// 
			// RepositoryTypePage
			// 
			this.Controls.Add(this.lblNewRepoHint);
			this.Controls.Add(this.rbAddToExistingRepo);
			this.Controls.Add(this.rbAddToNewRepo);
			this.Controls.Add(this.lblExistingRepoHint);
			this.Name = "RepositoryTypePage";
			this.Size = new System.Drawing.Size(488, 304);
			this.ResumeLayout(false);
		}
	}
}

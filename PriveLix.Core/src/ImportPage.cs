/*
 * Wizard page shown while a solution is being added to Subversion. It holds only a progress
 * animation image loaded from resources and anchored to all sides, and it supplies the caption, an
 * empty description and the Next button text that the wizard reads.
 */
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using PriveLix.UI;

namespace PriveLix.Core
{
	public class ImportPage : BasePage, IWizardPage
	{
		private System.Windows.Forms.PictureBox picProgressAnimation;
		private System.ComponentModel.Container components = null;

		public ImportPage()
		{
			// The page itself is left out of the tab order.
			this.TabStop = false;
			InitializeComponent();
		}

		#region IWizardPage Memebers
        public string PageCaption
        {
            get { return "Adding Solution to Subversion"; }
		}

		public string PageDescription
		{
			get { return ""; }
		}

		public string NextButtonCaption
		{
			get { return "&Next >"; }
		}
		#endregion IWizardPage Members

		/// <summary>
		/// The designer container is disposed only on explicit disposal, not from a finalizer.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ImportPage));
			this.picProgressAnimation = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// picProgressAnimation
			// 
			this.picProgressAnimation.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.picProgressAnimation.Image = ((System.Drawing.Image)(resources.GetObject("picProgressAnimation.Image")));
			this.picProgressAnimation.Location = new System.Drawing.Point(16, 71);
			this.picProgressAnimation.Name = "picProgressAnimation";
			this.picProgressAnimation.Size = new System.Drawing.Size(376, 96);
			this.picProgressAnimation.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.picProgressAnimation.TabIndex = 7;
			this.picProgressAnimation.TabStop = false;
			// 
			// ImportPage
			// 
			this.Controls.Add(this.picProgressAnimation);
			this.Name = "ImportPage";
			this.Size = new System.Drawing.Size(408, 238);
			this.ResumeLayout(false);

		}
		#endregion Component Designer generated code
	}
}

/*
 * The code review settings page: the pending changes double-click action (from
 * PendingChangesOptionsPage) and whether quick diff marks changed lines in the editor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PriveLix.UI
{
    public class CodeReviewOptionsPage : PendingChangesOptionsPage
    {
        private CheckBox chkQuickDiff;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private Container components = null;

        public CodeReviewOptionsPage()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        public bool QuickDiffEnabled
        {
            get { return chkQuickDiff.Checked; }
            set { chkQuickDiff.Checked = value; }
        }

        private void InitializeComponent()
        {
            this.chkQuickDiff = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // chkQuickDiff
            // 
            this.chkQuickDiff.AutoSize = true;
            this.chkQuickDiff.Location = new System.Drawing.Point(0, 84);
            this.chkQuickDiff.Name = "chkQuickDiff";
            this.chkQuickDiff.TabIndex = 2;
            this.chkQuickDiff.Text = "Show &quick diff marks for changed lines in the editor";
            this.chkQuickDiff.UseVisualStyleBackColor = true;
            // 
            // CodeReviewOptionsPage
            // 
            this.Controls.Add(this.chkQuickDiff);
            this.Name = "CodeReviewOptionsPage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

		/// <summary> 
		/// Clean up any resources being used.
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
    }
}

/*
 * A modal dialog that lists solution files after a checkout and lets the user pick one to open.
 * The constructor fills the list and selects the first entry. OK, Enter or a double-click closes
 * the dialog with OK; Cancel or Escape closes it with Cancel. After OK, the caller reads Solution.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PriveLix.Core {
    public class SelectSolutionDialog : System.Windows.Forms.Form
    {
        public SelectSolutionDialog(string[] solutions)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // The list is sorted, so the items show in alphabetical order rather than array order.
            lbSolutions.Items.AddRange(solutions);
            // Selects the alphabetically first entry. An empty array makes this assignment throw.
            lbSolutions.SelectedIndex = 0;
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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panOkCancel = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.lbSolutions = new System.Windows.Forms.ListBox();
            this.lblHint = new System.Windows.Forms.Label();
            this.panOkCancel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panOkCancel
            // 
            this.panOkCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.panOkCancel.Controls.Add(this.btnCancel);
            this.panOkCancel.Controls.Add(this.btnOK);
            this.panOkCancel.Location = new System.Drawing.Point(204, 164);
            this.panOkCancel.Name = "panOkCancel";
            this.panOkCancel.Size = new System.Drawing.Size(176, 32);
            this.panOkCancel.TabIndex = 2;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(93, 5);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(4, 5);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            // 
            // lbSolutions
            // 
            this.lbSolutions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lbSolutions.HorizontalScrollbar = true;
            this.lbSolutions.Location = new System.Drawing.Point(12, 57);
            this.lbSolutions.Name = "lbSolutions";
            this.lbSolutions.Size = new System.Drawing.Size(364, 95);
            this.lbSolutions.Sorted = true;
            this.lbSolutions.TabIndex = 1;
            this.lbSolutions.DoubleClick += new System.EventHandler(this.lbSolutions_DoubleClick);
            // 
            // lblHint
            // 
            this.lblHint.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblHint.Location = new System.Drawing.Point(12, 8);
            this.lblHint.Name = "lblHint";
            this.lblHint.Size = new System.Drawing.Size(364, 40);
            this.lblHint.TabIndex = 0;
            this.lblHint.Text = "Subversion repository folder has been checked out succesfully to the specified dir" +
                "ectory. Following solution files have been found. Please select one to open, if " +
                "you want.";
            // 
            // SelectSolutionDialog
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(390, 203);
            this.Controls.Add(this.lblHint);
            this.Controls.Add(this.lbSolutions);
            this.Controls.Add(this.panOkCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectSolutionDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Solution to Open";
            this.panOkCancel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Panel panOkCancel;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.ListBox lbSolutions;
        private System.Windows.Forms.Label lblHint;
        private System.ComponentModel.Container components;

        public string Solution
        {
            get
            {
                // The index is -1 when nothing is selected, and then the property returns null.
                if (lbSolutions.SelectedIndex >= 0)
                    return lbSolutions.Items[lbSolutions.SelectedIndex].ToString();

                return null;
            }
        }

        #region Event Handlers
        private void lbSolutions_DoubleClick(object sender, System.EventArgs e)
        {
            // Setting DialogResult on a modal form closes it just as the OK button does.
            DialogResult = DialogResult.OK;
        }
        #endregion
    }
}

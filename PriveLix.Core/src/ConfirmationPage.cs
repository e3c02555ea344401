/*
 * Shows a read-only summary as the final wizard page and relabels the Next button to Import. The
 * caller passes its repository choice to UpdateMessage, which picks one of three confirmation
 * texts and fills the multiline box. The page takes no input of its own, and its only dynamic
 * state is that text.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace PriveLix.Core
{
	public class ConfirmationPage : PriveLix.Core.BasePage, IWizardPage
	{
        private System.Windows.Forms.TextBox txtConfirmationMessage;
        private System.Windows.Forms.Label lblNext;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

		public ConfirmationPage()
		{
			// Set before InitializeComponent. The page itself is not reached by Tab, and neither
			// is its message box.
			this.TabStop = false;

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

        #region IWizardPage implementation
        public string PageCaption
        {
            get
            {
                return "Ready";
            }
        }

        public string PageDescription
        {
            get
            {
                return "PriveLix is ready to add your solution to Subversion.";
            }
        }

        public string NextButtonCaption
        {
            get
            {
                return "&Import";
            }
        }
        #endregion

        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
 
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtConfirmationMessage = new System.Windows.Forms.TextBox();
            this.lblNext = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtConfirmationMessage
            // 
            this.txtConfirmationMessage.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.txtConfirmationMessage.BackColor = System.Drawing.SystemColors.Control;
            this.txtConfirmationMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtConfirmationMessage.Location = new System.Drawing.Point( 8, 8 );
            this.txtConfirmationMessage.Multiline = true;
            this.txtConfirmationMessage.Name = "txtConfirmationMessage";
            this.txtConfirmationMessage.ReadOnly = true;
            this.txtConfirmationMessage.Size = new System.Drawing.Size( 464, 280 );
            this.txtConfirmationMessage.TabIndex = 0;
            this.txtConfirmationMessage.TabStop = false;
            this.txtConfirmationMessage.Text = "";
            // 
            // lblNext
            // 
            this.lblNext.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNext.Location = new System.Drawing.Point(8, 304);
            this.lblNext.Name = "lblNext";
            this.lblNext.Size = new System.Drawing.Size(464, 23);
            this.lblNext.TabIndex = 1;
            this.lblNext.Text = "Click \'Import\' to perform these operations.";
            // 
            // ConfirmationPage
            // 
            this.Controls.Add(this.lblNext);
            this.Controls.Add(this.txtConfirmationMessage);
            this.Name = "ConfirmationPage";
            this.Size = new System.Drawing.Size(480, 336);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// unexisting is read only when newRepo is false, and then it must not be null. An empty
		/// array selects the two-argument message. For example, newRepo false with three entries
		/// passes all three to the three-argument overload.
		/// </summary>
		public void UpdateMessage( bool newRepo, string wcRoot, string url, string[] unexisting )
		{
			string messageToShow;
			
			if ( newRepo )
			{
                messageToShow = AddSolutionPrompts.NewRepositoryConfirmation( wcRoot, url );
			}
			else if ( unexisting.Length > 0 )
			{
                messageToShow = AddSolutionPrompts.ExistingRepositoryConfirmation( wcRoot, url, unexisting );
			}
			else
			{
                messageToShow = AddSolutionPrompts.ExistingRepositoryConfirmation( wcRoot, url );
			}
			
			// The text is split on '\n' so that each line of the returned message becomes one
			// entry of the box's Lines.
			this.txtConfirmationMessage.Lines = messageToShow.Split( '\n' );
		}
	}
}

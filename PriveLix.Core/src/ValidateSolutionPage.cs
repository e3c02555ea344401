/*
 * Displays the directories passed to ShowMultipleWcRootWarning, with a checkbox for setting the
 * working copy root manually and a read-more link. The page holds no decisions of its own. The
 * checkbox and the link raise parameterless events for the owning wizard, and ManualWcRootSetup
 * exposes the checkbox state on request.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;

namespace PriveLix.Core
{
    public class ValidateSolutionPage : PriveLix.Core.BasePage, IWizardPage
    {
        private System.Windows.Forms.LinkLabel lblIntroduction;
        private System.Windows.Forms.TextBox tbMultipleWcRoots;
        private System.Windows.Forms.PictureBox picMultipleWcRootWarning;
        private System.Windows.Forms.Label lblMultipleWcRootWarning;
        private System.Windows.Forms.CheckBox cbManualWcRootSetup;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public ValidateSolutionPage()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        #region IWizardPage implementation
        public string PageCaption
        {
            get
            {
                return "Solution Layout Validation";
            }
        }

        public string PageDescription
        {
            get
            {
                // The description is empty because the page's own labels carry the explanation.
                return "";
            }
        }

        public string NextButtonCaption
        {
            get
            {
                return "&Next >";
            }
        }
        #endregion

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

        /// <summary>
        /// Each call replaces the whole list. Path.GetFullPath makes every root absolute, resolving
        /// relative ones against the current directory, and each root goes on its own line. For
        /// example, two roots give two lines plus a trailing newline, and a null array throws in
        /// the foreach.
        /// </summary>
        public void ShowMultipleWcRootWarning( string[] roots )
        {
            this.tbMultipleWcRoots.Clear();

            foreach( string root in roots )
            {
                this.tbMultipleWcRoots.AppendText( System.IO.Path.GetFullPath( root ) );
                this.tbMultipleWcRoots.AppendText( "\r\n" );
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PriveLix.Core.ValidateSolutionPage));
            this.lblIntroduction = new System.Windows.Forms.LinkLabel();
            this.picMultipleWcRootWarning = new System.Windows.Forms.PictureBox();
            this.lblMultipleWcRootWarning = new System.Windows.Forms.Label();
            this.cbManualWcRootSetup = new System.Windows.Forms.CheckBox();
            this.tbMultipleWcRoots = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            //
            // lblIntroduction
            //
            this.lblIntroduction.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
            this.lblIntroduction.LinkArea = new System.Windows.Forms.LinkArea(113, 12);
            this.lblIntroduction.Location = new System.Drawing.Point(32, 8);
            this.lblIntroduction.Name = "lblIntroduction";
            this.lblIntroduction.Size = new System.Drawing.Size(448, 29);
            this.lblIntroduction.TabIndex = 1;
            this.lblIntroduction.TabStop = true;
            this.lblIntroduction.Text = "All files and folders controlled by Subversion should be located under single fol" + "der called \'working copy root\'. Read more...";
            this.lblIntroduction.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkMultipleWcRootReadMore_LinkClicked);
            //
            // picMultipleWcRootWarning
            //
            this.picMultipleWcRootWarning.Image = ((System.Drawing.Image)(resources.GetObject("picMultipleWcRootWarning.Image")));
            this.picMultipleWcRootWarning.Location = new System.Drawing.Point(8, 12);
            this.picMultipleWcRootWarning.Name = "picMultipleWcRootWarning";
            this.picMultipleWcRootWarning.Size = new System.Drawing.Size(16, 17);
            this.picMultipleWcRootWarning.TabIndex = 13;
            this.picMultipleWcRootWarning.TabStop = false;
            //
            // lblMultipleWcRootWarning
            //
            this.lblMultipleWcRootWarning.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.lblMultipleWcRootWarning.Location = new System.Drawing.Point(8, 40);
            this.lblMultipleWcRootWarning.Name = "lblMultipleWcRootWarning";
            this.lblMultipleWcRootWarning.Size = new System.Drawing.Size(472, 32);
            this.lblMultipleWcRootWarning.TabIndex = 2;
            this.lblMultipleWcRootWarning.Text = "PriveLix cannot automatically determine working copy root for your solution. Fil" +
                "es and folders of your solution are located in the following directories:";
            //
            // cbManualWcRootSetup
            //
            this.cbManualWcRootSetup.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right);
            this.cbManualWcRootSetup.Location = new System.Drawing.Point(8, 272);
            this.cbManualWcRootSetup.Name = "cbManualWcRootSetup";
            this.cbManualWcRootSetup.Size = new System.Drawing.Size(472, 24);
            this.cbManualWcRootSetup.TabIndex = 0;
            this.cbManualWcRootSetup.Text = "I will set working copy root manually";
            this.cbManualWcRootSetup.CheckedChanged += new System.EventHandler(this.cbManualWcRootSetup_CheckedChanged);
            //
            // tbMultipleWcRoots
            //
            this.tbMultipleWcRoots.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
            this.tbMultipleWcRoots.BorderStyle = BorderStyle.None;
            this.tbMultipleWcRoots.Location = new System.Drawing.Point(8, 69);
            this.tbMultipleWcRoots.Multiline = true;
            this.tbMultipleWcRoots.Name = "tbMultipleWcRoots";
            this.tbMultipleWcRoots.ReadOnly = true;
            this.tbMultipleWcRoots.Size = new System.Drawing.Size(472, 195);
            this.tbMultipleWcRoots.TabIndex = 3;
            this.tbMultipleWcRoots.TabStop = false;
            this.tbMultipleWcRoots.Text = "";
            //
            // ValidateSolutionPage
            //
            this.Controls.Add(this.tbMultipleWcRoots);
            this.Controls.Add(this.cbManualWcRootSetup);
            this.Controls.Add(this.picMultipleWcRootWarning);
            this.Controls.Add(this.lblMultipleWcRootWarning);
            this.Controls.Add(this.lblIntroduction);
            this.Name = "ValidateSolutionPage";
            this.Size = new System.Drawing.Size(488, 304);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Fires on every change, whether the box was checked or unchecked, so handlers must read
        /// ManualWcRootSetup to learn which.
        /// </summary>
        private void cbManualWcRootSetup_CheckedChanged(object sender, EventArgs e)
        {
            // The event is null when nobody has subscribed, and then the click does nothing.
            if ( this.ManualWcRootSetupChecked != null )
            {
                this.ManualWcRootSetupChecked();
            }
        }

        /// <summary>
        /// Raised only for the introduction label's link area, and the page opens nothing itself.
        /// </summary>
        private void linkMultipleWcRootReadMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if ( this.MultipleWcRootReadMoreClicked != null )
            {
                this.MultipleWcRootReadMoreClicked();
            }
       }

        /// <summary>
        /// Read straight from the checkbox, so it is current whenever it is queried.
        /// </summary>
        public bool ManualWcRootSetup
        {
            get
            {
                return this.cbManualWcRootSetup.Checked;
            }
        }

        public event MethodInvoker ManualWcRootSetupChecked;

        public event MethodInvoker MultipleWcRootReadMoreClicked;
	}
}

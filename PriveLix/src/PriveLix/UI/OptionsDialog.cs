/*
 * Dialog that lets a caller edit two settings: a status icon style, chosen by radio buttons with a
 * live preview, and a list of ignore patterns, one per line. The caller sets the properties, shows
 * the dialog modally and handles OkButtonClicked to validate. After that the caller either calls
 * CloseDialog or reports problems through SetError or ShowErrorMessageBox. The OK button sets no
 * DialogResult, so only CloseDialog or Cancel closes the form.
 */
using System; 
using System.Drawing; 
using System.ComponentModel; 
using System.Windows.Forms; 

namespace PriveLix.UI {
	public enum OptionsDialogField {
		ProjectIgnores,
	}

	public class OptionsDialog : System.Windows.Forms.Form {
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
      private System.Windows.Forms.RadioButton rbTrafficLights;
      private System.Windows.Forms.RadioButton rbHighContrast;
      private System.Windows.Forms.Panel panStatusIcons;
      private System.Windows.Forms.Label lblIgnoresGroup;
      private System.Windows.Forms.Panel panIgnores;
      private System.Windows.Forms.TextBox edtIgnoresSettings;
      private System.Windows.Forms.LinkLabel lnkTortoiseSvnSettings;
      private StatusIconsPreview statusIconsPreview;

      public event MethodInvoker OkButtonClicked;
      public event MethodInvoker ShowTortoiseSetting;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
      /// <summary>
      /// The preview receives both icon sets up front; the selected style then only decides which
      /// set it draws.
      /// </summary>
      public OptionsDialog(Icon[] trafficLightsIcons, Icon[] highConstrastIcons) {
			InitializeComponent();
         statusIconsPreview.SetIcons(trafficLightsIcons, highConstrastIcons);
		}

      public StatusIconsStyle StatusIconsStyle {
         get { return GetSelectedIconsStyle(); } 
         set { SelectIconsStyle(value); }
      }

      /// <summary>
      /// Each line of the multiline box is one entry. The setter clears the selection length so no
      /// text is left highlighted after replacement.
      /// </summary>
      public string[] NewProjectIgnores {
         get { return edtIgnoresSettings.Lines; }
         set {
            edtIgnoresSettings.Lines = value;
            edtIgnoresSettings.SelectionLength = 0;
         }
      }

      /// <summary>
      /// On a modal form, setting DialogResult closes it; this is the only way OK takes effect.
      /// </summary>
      public void CloseDialog() {
         DialogResult = DialogResult.OK;
      }

      public void ClearErrors() {
      }

      public void ShowErrorMessageBox(string message) {
         MessageBox.Show(this, message, "PriveLix", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }

      /// <summary>
      /// Fields other than ProjectIgnores are ignored.
      /// </summary>
      public void SetError(OptionsDialogField field, string message) {
         switch (field) {
            case OptionsDialogField.ProjectIgnores:
               SetError(edtIgnoresSettings, message);
               break;
         }
      }

      private void SetError(Control control, string message) {
         control.Focus();
      }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if(disposing && components != null){
				components.Dispose();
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
         this.btnCancel = new System.Windows.Forms.Button();
         this.btnOk = new System.Windows.Forms.Button();
         this.panStatusIcons = new System.Windows.Forms.Panel();
         this.rbTrafficLights = new System.Windows.Forms.RadioButton();
         this.rbHighContrast = new System.Windows.Forms.RadioButton();
         this.lblIgnoresGroup = new System.Windows.Forms.Label();
         this.panIgnores = new System.Windows.Forms.Panel();
         this.edtIgnoresSettings = new System.Windows.Forms.TextBox();
         this.statusIconsPreview = new PriveLix.UI.StatusIconsPreview();
         this.lnkTortoiseSvnSettings = new System.Windows.Forms.LinkLabel();
         this.panStatusIcons.SuspendLayout();
         this.panIgnores.SuspendLayout();
         this.SuspendLayout();
         // 
         // btnCancel
         // 
         this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.btnCancel.Location = new System.Drawing.Point(284, 245);
         this.btnCancel.Name = "btnCancel";
         this.btnCancel.TabIndex = 12;
         this.btnCancel.Text = "Cancel";
         // 
         // btnOk
         // 
         this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.btnOk.Location = new System.Drawing.Point(203, 245);
         this.btnOk.Name = "btnOk";
         this.btnOk.TabIndex = 11;
         this.btnOk.Text = "OK";
         this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
         // 
         // panStatusIcons
         // 
         this.panStatusIcons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.panStatusIcons.Controls.Add(this.rbTrafficLights);
         this.panStatusIcons.Controls.Add(this.rbHighContrast);
         this.panStatusIcons.Location = new System.Drawing.Point(8, 12);
         this.panStatusIcons.Name = "panStatusIcons";
         this.panStatusIcons.Size = new System.Drawing.Size(206, 64);
         this.panStatusIcons.TabIndex = 2;
         // 
         // rbTrafficLights
         // 
         this.rbTrafficLights.Checked = true;
         this.rbTrafficLights.Location = new System.Drawing.Point(6, 7);
         this.rbTrafficLights.Name = "rbTrafficLights";
         this.rbTrafficLights.Size = new System.Drawing.Size(176, 24);
         this.rbTrafficLights.TabIndex = 0;
         this.rbTrafficLights.TabStop = true;
         this.rbTrafficLights.Text = "Use &traffic lights status icons";
         this.rbTrafficLights.CheckedChanged += new System.EventHandler(this.OnIconsStyleChanged);
         // 
         // rbHighContrast
         // 
         this.rbHighContrast.Location = new System.Drawing.Point(6, 31);
         this.rbHighContrast.Name = "rbHighContrast";
         this.rbHighContrast.Size = new System.Drawing.Size(186, 24);
         this.rbHighContrast.TabIndex = 1;
         this.rbHighContrast.Text = "Use &high-contrast status icons";
         this.rbHighContrast.CheckedChanged += new System.EventHandler(this.OnIconsStyleChanged);
         // 
         // lblIgnoresGroup
         // 
         this.lblIgnoresGroup.AutoSize = true;
         this.lblIgnoresGroup.Location = new System.Drawing.Point(8, 88);
         this.lblIgnoresGroup.Name = "lblIgnoresGroup";
         this.lblIgnoresGroup.Size = new System.Drawing.Size(340, 16);
         this.lblIgnoresGroup.TabIndex = 4;
         this.lblIgnoresGroup.Text = "Folders and files to be &ignored while adding projects to Subversion:";
         // 
         // panIgnores
         // 
         this.panIgnores.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.panIgnores.Controls.Add(this.edtIgnoresSettings);
         this.panIgnores.Location = new System.Drawing.Point(9, 104);
         this.panIgnores.Name = "panIgnores";
         this.panIgnores.Size = new System.Drawing.Size(348, 120);
         this.panIgnores.TabIndex = 6;
         // 
         // edtIgnoresSettings
         // 
         this.edtIgnoresSettings.AcceptsReturn = true;
         this.edtIgnoresSettings.Dock = System.Windows.Forms.DockStyle.Fill;
         this.edtIgnoresSettings.Location = new System.Drawing.Point(0, 0);
         this.edtIgnoresSettings.Multiline = true;
         this.edtIgnoresSettings.Name = "edtIgnoresSettings";
         this.edtIgnoresSettings.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
         this.edtIgnoresSettings.Size = new System.Drawing.Size(348, 120);
         this.edtIgnoresSettings.TabIndex = 0;
         this.edtIgnoresSettings.Text = "";
         this.edtIgnoresSettings.WordWrap = false;
         // 
         // statusIconsPreview
         // 
         this.statusIconsPreview.BackColor = System.Drawing.SystemColors.Window;
         this.statusIconsPreview.Location = new System.Drawing.Point(200, 8);
         this.statusIconsPreview.Name = "statusIconsPreview";
         this.statusIconsPreview.Size = new System.Drawing.Size(156, 72);
         this.statusIconsPreview.TabIndex = 3;
         this.statusIconsPreview.TabStop = false;
         // 
         // lnkTortoiseSvnSettings
         // 
         this.lnkTortoiseSvnSettings.Location = new System.Drawing.Point(8, 250);
         this.lnkTortoiseSvnSettings.Name = "lnkTortoiseSvnSettings";
         this.lnkTortoiseSvnSettings.Size = new System.Drawing.Size(160, 16);
         this.lnkTortoiseSvnSettings.TabIndex = 13;
         this.lnkTortoiseSvnSettings.TabStop = true;
         this.lnkTortoiseSvnSettings.Text = "TortoiseSVN Settings...";
         this.lnkTortoiseSvnSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkTortoiseSvnSettings_LinkClicked);
         // 
         // OptionsDialog
         // 
         this.AcceptButton = this.btnOk;
         this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
         this.CancelButton = this.btnCancel;
         this.ClientSize = new System.Drawing.Size(370, 279);
         this.Controls.Add(this.lnkTortoiseSvnSettings);
         this.Controls.Add(this.statusIconsPreview);
         this.Controls.Add(this.panIgnores);
         this.Controls.Add(this.lblIgnoresGroup);
         this.Controls.Add(this.btnCancel);
         this.Controls.Add(this.btnOk);
         this.Controls.Add(this.panStatusIcons);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.MinimumSize = new System.Drawing.Size(354, 305);
         this.Name = "OptionsDialog";
         this.ShowInTaskbar = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "PriveLix Options";
         this.panStatusIcons.ResumeLayout(false);
         this.panIgnores.ResumeLayout(false);
         this.ResumeLayout(false);

      }

      #endregion

      private StatusIconsStyle GetSelectedIconsStyle() {
         if (rbTrafficLights.Checked) return StatusIconsStyle.TrafficLights;
         if (rbHighContrast.Checked) return StatusIconsStyle.HighContrast;
         // Falls back to TrafficLights when neither button is checked.
         return StatusIconsStyle.TrafficLights;
      }

      private void SelectIconsStyle(StatusIconsStyle iconsStyle) {
         switch (iconsStyle) {
            case StatusIconsStyle.TrafficLights:
               rbTrafficLights.Checked = true;
               break;

            case StatusIconsStyle.HighContrast:
               rbHighContrast.Checked = true;
               break;
         }
         // The preview is refreshed here directly, because CheckedChanged does not fire when the
         // requested style is already checked.
         statusIconsPreview.SetIconsStyle(GetSelectedIconsStyle());
      }

      /// <summary>
      /// Both radio buttons share this handler. A switch fires it twice, once per button, and each
      /// call rereads the current state, so the order does not matter.
      /// </summary>
      private void OnIconsStyleChanged(object sender, EventArgs e) {
         statusIconsPreview.SetIconsStyle(GetSelectedIconsStyle());
      }

      private void lnkTortoiseSvnSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
         // Raised only if someone subscribed.
         if (ShowTortoiseSetting != null) ShowTortoiseSetting();
      }

      private void btnOk_Click(object sender, EventArgs e) {
         if (OkButtonClicked != null) OkButtonClicked();
      }
	}
}

/*
 * Borderless, topmost popup menu shown as a modal dialog that lets the user pick a source-control
 * action with a single key. The key handler records the chosen Command in SelectedCommand and sets
 * DialogResult, which closes the dialog. Callers should read SelectedCommand only after an OK
 * result.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PriveLix.UI {
    public class QuickMenuDialog : System.Windows.Forms.Form {
        /// <summary>
        /// Stays at its default, Status, when the dialog is cancelled, so it is meaningful only
        /// when DialogResult is OK.
        /// </summary>
        public Command SelectedCommand;
		/// <summary>
		/// Required designer variable.
		/// </summary>
        private System.Windows.Forms.Button btnShowChanges;
        private System.ComponentModel.Container components = null;
        private Button btnUpdate;
        private Button btnCommit;
        private Button btnFileChanges;
        public enum Command {
            Status,
            Update,
            Commit,
            Diff,
        }
		public QuickMenuDialog() {
			InitializeComponent();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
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
		private void InitializeComponent() {
            this.btnShowChanges = new System.Windows.Forms.Button();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.btnCommit = new System.Windows.Forms.Button();
            this.btnFileChanges = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnShowChanges
            // 
            this.btnShowChanges.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnShowChanges.Location = new System.Drawing.Point(8, 8);
            this.btnShowChanges.Name = "btnShowChanges";
            this.btnShowChanges.Size = new System.Drawing.Size(160, 23);
            this.btnShowChanges.TabIndex = 0;
            this.btnShowChanges.Text = "&Show Solution Changes";
            // 
            // btnUpdate
            // 
            this.btnUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnUpdate.Location = new System.Drawing.Point(8, 32);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(160, 23);
            this.btnUpdate.TabIndex = 0;
            this.btnUpdate.Text = "&Update Solution";
            // 
            // btnCommit
            // 
            this.btnCommit.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnCommit.Location = new System.Drawing.Point(8, 56);
            this.btnCommit.Name = "btnCommit";
            this.btnCommit.Size = new System.Drawing.Size(160, 23);
            this.btnCommit.TabIndex = 0;
            this.btnCommit.Text = "&Commit Solution...";
            // 
            // btnFileChanges
            // 
            this.btnFileChanges.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnFileChanges.Location = new System.Drawing.Point(8, 104);
            this.btnFileChanges.Name = "btnFileChanges";
            this.btnFileChanges.Size = new System.Drawing.Size(160, 23);
            this.btnFileChanges.TabIndex = 1;
            this.btnFileChanges.Text = "S&how File Changes";
            // 
            // QuickMenuDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(176, 136);
            this.Controls.Add(this.btnFileChanges);
            this.Controls.Add(this.btnShowChanges);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.btnCommit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "QuickMenuDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "QuickMenuDialog";
            this.TopMost = true;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.QuickMenuDialog_KeyDown);
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// KeyPreview is on, so the form receives keys before the focused button. The letters match
        /// the underlined mnemonics in the button captions. Any key not listed is ignored and the
        /// menu stays open. Escape closes it without touching SelectedCommand.
        /// </summary>
        private void QuickMenuDialog_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            switch (e.KeyCode) {
            case Keys.Escape:
                this.DialogResult = DialogResult.Cancel;
                break;
            case Keys.S:
                this.SelectedCommand = Command.Status;
                this.DialogResult = DialogResult.OK;
                break;
            case Keys.U:
                this.SelectedCommand = Command.Update;
                this.DialogResult = DialogResult.OK;
                break;
            case Keys.C:
                this.SelectedCommand = Command.Commit;
                this.DialogResult = DialogResult.OK;
                break;
            case Keys.H:
                this.SelectedCommand = Command.Diff;
                this.DialogResult = DialogResult.OK;
                break;
            }
        }


	}
}

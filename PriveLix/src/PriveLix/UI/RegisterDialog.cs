/*
 * Shows a licence status line, a key entry area and a button row, and it collapses or expands the
 * key area. OnLoad records the designer sizes and positions, and MoveControls uses them to shrink
 * the form when the key area is hidden and restore it when shown. The host drives the dialog from
 * outside. It listens to KeyChanged, sets the status text and icon through SetBottomLineText, and
 * turns OK on once a key is acceptable. The purchase button either opens the purchase page or, in
 * collapsed mode, clears the key and reopens the key area.
 */
using System;
using System.Windows.Forms;

using System.Drawing;
using System.Diagnostics;

namespace PriveLix.UI
{
	public class RegisterDialog : Form
	{
        private TextBox tbKey;
        private Panel pnlButtons;
        private Button btnCancel;
        private Button btnOK;
        private Panel pnlKey;
        private Button btnPurchase;
        private LinkLabel lbCheckResult;
        private LinkLabel lnkNote;
        private SystemIconBox iconCheckResult;
        private TextBox tbLicenseInfo;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public RegisterDialog()
        {
            InitializeComponent();
            // The link covers only the phrase, found by searching the note text. The phrase is 21
            // characters long. The page address travels as the link's data, and
            // lnkNote_LinkClicked opens it.
            int pos = lnkNote.Text.IndexOf(PURCHASE_LINK_TEXT);            
            lnkNote.Links.Add(pos, PURCHASE_LINK_TEXT.Length, @"http://www.vendor.example/purchase/");
        }

        public event EventHandler KeyChanged;
        const string PURCHASE_LINK_TEXT = "Purchase License Page";

        const string BtnChangeKeyText = "&Change License Key";
        const string BtnPurchaseText = "&Purchase License";

        /// <summary>
        /// This stays false until OnLoad has captured the layout, so MoveControls ignores changes
        /// to KeyAreaVisible made before the form loads.
        /// </summary>
        private bool initialLayoutSaved;

        private bool keyAreaVisible;

        Size InitialPnlKeySize;
        Size InitialSize;
        Point InitialBtnOKLocation;
        Point InitialPnlButtonsLocation;

        /// <summary>
        /// The sizes must be recorded before MoveControls runs, because the collapsed layout is
        /// computed as an offset from these values.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            InitialPnlKeySize = pnlKey.Size;
            InitialPnlButtonsLocation = pnlButtons.Location;

            InitialSize = this.Size;
            InitialBtnOKLocation = this.btnOK.Location;
            
            initialLayoutSaved = true;
            // This applies any KeyAreaVisible value that was set before the dialog was shown.
            MoveControls();
        }

		/// <summary>
		/// The event is forwarded with the dialog as the sender. Setting Key from code raises it
		/// too.
		/// </summary>
		private void tbKey_TextChanged(object sender, EventArgs e)
		{
            if (KeyChanged != null)
                KeyChanged(this, e);
        }

        public string Key
		{
			get
			{
				return tbKey.Text;
			}

			set
			{
				tbKey.Text = value;
			}
		}

        public bool OKEnabled
        {
            get
            {
                return btnOK.Enabled;
            }

            set
            {
                btnOK.Enabled = value;
            }
        }

        public bool KeyAreaVisible
        {
            get { return this.keyAreaVisible; }
            // Every assignment relays out the dialog at once, even when the value does not change.
            set { this.keyAreaVisible = value; MoveControls(); }
        }

        public void SetBottomLineText(Color color, SystemIconBox.SystemIcons icon, string text)
        {
            SetBottomLineText(color, icon, text, null, null, null);
        }

        /// <summary>
        /// The handler is remembered so that it can be detached on the next call. Without this,
        /// handlers from earlier messages would pile up and all run on one click.
        /// </summary>
        private LinkLabelLinkClickedEventHandler currentBottomLineLinkClickHandler;

        public void SetBottomLineText(Color color, SystemIconBox.SystemIcons icon, string text, string linkText, string afterLinkText, LinkLabelLinkClickedEventHandler linkClickHandler)
        {
            this.iconCheckResult.SystemIcon = icon;
            this.lbCheckResult.ForeColor = color;
            this.lbCheckResult.Text = text;

            if (this.currentBottomLineLinkClickHandler != null)
            {
                this.lbCheckResult.LinkClicked -= this.currentBottomLineLinkClickHandler;
                this.currentBottomLineLinkClickHandler = null;
            }

            if (linkText != null)
            {
                this.lbCheckResult.Text += linkText;
                // The link starts right after the plain text. For example, "Key invalid. " is 13
                // characters, so with "Details" appended the area becomes (13, 7).
                this.lbCheckResult.LinkArea = new LinkArea(text.Length, linkText.Length);

                if (linkClickHandler != null)
                {
                    this.lbCheckResult.LinkClicked += linkClickHandler;
                    this.currentBottomLineLinkClickHandler = linkClickHandler;
                }
            } 
            else 
            {
                // An empty area means the label shows no clickable part.
                this.lbCheckResult.LinkArea = new LinkArea(0, 0);
            }

            if (afterLinkText != null)
                this.lbCheckResult.Text += afterLinkText;
        }

        public void SetLicenseInformation(string licenseInfo)
        {
            tbLicenseInfo.Text = licenseInfo;
        }

        void MoveControls()
        {
            if (!initialLayoutSaved)
                return;

            if (keyAreaVisible)
            {                
                pnlKey.Visible = true;
                btnCancel.Visible = true;                
                btnOK.Location = InitialBtnOKLocation;
                btnPurchase.Text = BtnPurchaseText;

                pnlButtons.Location = InitialPnlButtonsLocation;
                this.Size = InitialSize;
            }
            else
            {
                pnlKey.Visible = false;
                btnCancel.Visible = false;

                // With Cancel hidden, OK takes Cancel's slot so that the row stays aligned to the
                // right.
                btnOK.Left = btnCancel.Left;
                btnPurchase.Text = BtnChangeKeyText;

                // Everything below the key panel moves up by the panel's height of 227, so the
                // button row at Y 280 moves to 53. The form shrinks by the same amount.
                pnlButtons.Top = InitialPnlButtonsLocation.Y - InitialPnlKeySize.Height;
                this.Height = InitialSize.Height - InitialPnlKeySize.Height;
            }
        }

        private void PurchaseLicense()
        {
            Process.Start(@"http://www.vendor.example/purchase/");
        }

        private void btnPurchase_Click(object sender, EventArgs e)
        {
            if (KeyAreaVisible)
            {
                PurchaseLicense();
            }
            else 
            {
                // Clearing the key raises KeyChanged before the key area is shown.
                Key = "";
                // This line is reached only when the area is hidden, so the toggle always sets it
                // to visible.
                KeyAreaVisible = !KeyAreaVisible;
                this.tbKey.Focus();
            }
        }

        private void RegisterDialog_KeyUp(object sender, KeyEventArgs e)
        {
            // KeyPreview lets the form see Escape even while the key box has focus. Setting
            // DialogResult closes a modally shown dialog with Cancel.
            if (e.KeyCode == Keys.Escape)
                this.DialogResult = DialogResult.Cancel;
        }

        private void lnkNote_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The URL comes from the data stored on the link in the constructor.
            Process.Start(e.Link.LinkData.ToString());
        }

        private void InitializeComponent()
        {
            this.tbLicenseInfo = new System.Windows.Forms.TextBox();
            this.pnlKey = new System.Windows.Forms.Panel();
            this.iconCheckResult = new SystemIconBox();
            this.lnkNote = new System.Windows.Forms.LinkLabel();
            this.lbCheckResult = new System.Windows.Forms.LinkLabel();
            this.tbKey = new System.Windows.Forms.TextBox();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.btnPurchase = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.pnlKey.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbLicenseInfo
            // 
            this.tbLicenseInfo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tbLicenseInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbLicenseInfo.Location = new System.Drawing.Point(8, 8);
            this.tbLicenseInfo.Multiline = true;
            this.tbLicenseInfo.Name = "tbLicenseInfo";
            this.tbLicenseInfo.ReadOnly = true;
            this.tbLicenseInfo.Size = new System.Drawing.Size(368, 40);
            this.tbLicenseInfo.TabIndex = 0;
            this.tbLicenseInfo.TabStop = false;
            this.tbLicenseInfo.Text = "Evaluation period expired.";
            // 
            // pnlKey
            // 
            this.pnlKey.Controls.Add(this.iconCheckResult);
            this.pnlKey.Controls.Add(this.lnkNote);
            this.pnlKey.Controls.Add(this.lbCheckResult);
            this.pnlKey.Controls.Add(this.tbKey);
            this.pnlKey.Location = new System.Drawing.Point(8, 48);
            this.pnlKey.Name = "pnlKey";
            this.pnlKey.Size = new System.Drawing.Size(368, 227);
            this.pnlKey.TabIndex = 6;
            // 
            // iconCheckResult
            // 
            this.iconCheckResult.Location = new System.Drawing.Point(0, 205);
            this.iconCheckResult.Name = "iconCheckResult";
            this.iconCheckResult.Size = new System.Drawing.Size(16, 16);
            this.iconCheckResult.SystemIcon = SystemIconBox.SystemIcons.Warning;
            this.iconCheckResult.TabIndex = 10;
            this.iconCheckResult.TabStop = false;
            // 
            // lnkNote
            // 
            this.lnkNote.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lnkNote.Location = new System.Drawing.Point(0, 8);
            this.lnkNote.Name = "lnkNote";
            this.lnkNote.Size = new System.Drawing.Size(362, 32);
            this.lnkNote.TabIndex = 9;
            this.lnkNote.TabStop = true;
            this.lnkNote.Text = "Copy license key to text-box and click OK for registration. Use Purchase License Page if you have no license yet.";
            this.lnkNote.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkNote_LinkClicked);
            // 
            // lbCheckResult
            // 
            this.lbCheckResult.ForeColor = System.Drawing.Color.Green;
            this.lbCheckResult.Location = new System.Drawing.Point(24, 206);
            this.lbCheckResult.Name = "lbCheckResult";
            this.lbCheckResult.Size = new System.Drawing.Size(344, 16);
            this.lbCheckResult.TabIndex = 8;
            // 
            // tbKey
            // 
            this.tbKey.AcceptsReturn = true;
            this.tbKey.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tbKey.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tbKey.Location = new System.Drawing.Point(0, 40);
            this.tbKey.Multiline = true;
            this.tbKey.Name = "tbKey";
            this.tbKey.Size = new System.Drawing.Size(368, 160);
            this.tbKey.TabIndex = 7;
            this.tbKey.Text = "";
            this.tbKey.TextChanged += new System.EventHandler(this.tbKey_TextChanged);
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnPurchase);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Location = new System.Drawing.Point(8, 280);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(368, 24);
            this.pnlButtons.TabIndex = 7;
            // 
            // btnPurchase
            // 
            this.btnPurchase.Location = new System.Drawing.Point(0, 0);
            this.btnPurchase.Name = "btnPurchase";
            this.btnPurchase.Size = new System.Drawing.Size(120, 23);
            this.btnPurchase.TabIndex = 8;
            this.btnPurchase.Text = "&Purchase License";
            this.btnPurchase.Click += new System.EventHandler(this.btnPurchase_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(288, 0);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 23);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Cancel";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Enabled = false;
            this.btnOK.Location = new System.Drawing.Point(200, 0);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 23);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "OK";
            // 
            // RegisterDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(386, 314);
            this.Controls.Add(this.pnlButtons);
            this.Controls.Add(this.pnlKey);
            this.Controls.Add(this.tbLicenseInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegisterDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Register PriveLix";
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.RegisterDialog_KeyUp);
            this.pnlKey.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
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

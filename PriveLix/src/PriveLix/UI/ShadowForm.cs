/*
 * Keeps a borderless, transparent window sized and placed over another window by attaching an
 * InterceptResizeWindow to that window's handle and resizing whenever it raises WindowResized.
 * Close requests are refused until ForceClose sets the flag. Clicks and key presses raise
 * UserActivated, and activation hands focus to the first owned form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PriveLix.UI {
  public class ShadowForm : Form {
    private const int WS_EX_TRANSPARENT = 0x00000020;
    private InterceptResizeWindow ownerWindow;

    private System.ComponentModel.IContainer components = null;
    bool allowClose = false;

    public ShadowForm(IntPtr ownerWindowHandle) {
      SetStyle(ControlStyles.SupportsTransparentBackColor, true);
      UpdateStyles();

      this.BackColor = Color.Transparent;

      InitializeComponent();

      ownerWindow = new InterceptResizeWindow();
      ownerWindow.AssignHandle(ownerWindowHandle);
      ownerWindow.WindowResized += new ResizeEventHandler(ownerWindowResized);

      ResizeToParentClientArea();
    }


    protected override CreateParams CreateParams {
      get {
        CreateParams createParams = base.CreateParams;
        // OR-ing keeps every style the base form set and only adds the transparent extended style.
        createParams.ExStyle |= WS_EX_TRANSPARENT;
        return createParams;
      }
    }

    private void ResizeToParentClientArea() {
      // Runs once from the constructor and again on each owner resize, so the form keeps matching
      // the owner's size and location.
      Size = ownerWindow.Size;
      Location = ownerWindow.Location;
    }

    /// <summary>
    /// The empty override skips background painting, so nothing is drawn behind the form's content.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs pevent) {
    }

    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (ownerWindow != null) {
          // Releasing the handle detaches the interceptor from the owner window before the form is
          // disposed.
          ownerWindow.ReleaseHandle();
        }
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(520, 352);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "ShadowForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "ShadowForm";
      this.Click += new System.EventHandler(this.ShadowForm_Click);
      this.Closing += new System.ComponentModel.CancelEventHandler(this.ShadowForm_Closing);
      this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ShadowForm_KeyPress);
      this.Activated += new System.EventHandler(this.ShadowForm_Activated);
    }
    #endregion

    private void ownerWindowResized(object sender, EventArgs e) {
      ResizeToParentClientArea();
    }

    private void ShadowForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
      // Every close request is cancelled while allowClose is false, and only ForceClose sets it.
      e.Cancel = !allowClose;
    }

    public void ForceClose() {
      allowClose = true;
      Close();
    }

    private void ShadowForm_Activated(object sender, System.EventArgs e) {
      // With no owned forms, activation does nothing.
      if (OwnedForms.Length > 0) {
        OwnedForms[0].Focus();
      }
    }

    public event MethodInvoker UserActivated;

    private void ShadowForm_KeyPress(object sender, KeyPressEventArgs e) {
      // The null check skips the call when no handler is subscribed.
      if (UserActivated != null) {
        UserActivated();
      }
    }

    private void ShadowForm_Click(object sender, System.EventArgs e) {
      if (UserActivated != null) {
        UserActivated();
      }
    }
  }

}

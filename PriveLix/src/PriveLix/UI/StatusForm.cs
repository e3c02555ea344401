/*
 * The modal window shown while TortoiseSVN runs a command. It holds a ModalCommandRunningControl
 * and passes its two events on with the form as sender. The user cannot close it: only ForceClose,
 * called when the command has finished, closes it.
 */
using System;
using System.Windows.Forms;

namespace PriveLix.UI
{
  public class StatusForm : Form
  {
    private ModalCommandRunningControl commandRunningControl;
    /// <summary>
    /// Stays false until ForceClose, so StatusForm_Closing cancels every close request, whether it
    /// comes from the user or from code calling Close directly.
    /// </summary>
    private bool allowClose = false;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public event EventHandler TortoiseSvnActivating;
    public event EventHandler DismissWaiting;

    public StatusForm()
    {
      InitializeComponent();
    }

    public void ForceClose()
    {
      // The flag must be set before Close, because Close raises Closing at once and the handler
      // reads the flag there.
      allowClose = true;
      Close();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    private void InitializeComponent()
    {
      this.commandRunningControl = new ModalCommandRunningControl();
      this.SuspendLayout();
      // 
      // commandRunningControl
      // 
      this.commandRunningControl.Location = new System.Drawing.Point(0, 0);
      this.commandRunningControl.Name = "commandRunningControl";
      this.commandRunningControl.Size = new System.Drawing.Size(336, 104);
      this.commandRunningControl.TabIndex = 0;
      this.commandRunningControl.TortoiseSvnActivating += new System.EventHandler(this.commandRunningControl_TortoiseSvnActivating);
      this.commandRunningControl.DismissWaiting += new System.EventHandler(this.commandRunningControl_DismissWaiting);
      // 
      // StatusForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ClientSize = new System.Drawing.Size(336, 104);
      this.ControlBox = false;
      this.Controls.Add(this.commandRunningControl);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "StatusForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "PriveLix";
      this.Closing += new System.ComponentModel.CancelEventHandler(this.StatusForm_Closing);
      this.ResumeLayout(false);
    }
    #endregion

    private void StatusForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      e.Cancel = !allowClose;
    }

    private void commandRunningControl_TortoiseSvnActivating(object sender, EventArgs e)
    {
      // The null check skips raising when no handler is subscribed, since invoking a null event
      // throws NullReferenceException.
      if (TortoiseSvnActivating != null)
      {
        TortoiseSvnActivating(this, e);
      }
    }

    private void commandRunningControl_DismissWaiting(object sender, EventArgs e)
    {
      if (DismissWaiting != null)
      {
        DismissWaiting(this, e);
      }
    }
  }
}

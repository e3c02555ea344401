/*
 * Paints a 3D border over the whole client area, using the chosen style and sides, as a control
 * that takes no tab focus and hides its auto-size and text settings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PriveLix.UI
{
  public class FrameControl : Control
  {
    public FrameControl()
    {
      // Tab navigation skips this control.
      this.TabStop = false;
    }

    public Border3DStyle BorderStyle { get; set; }
    public Border3DSide BorderSide { get; set; }

    protected override void OnPaint(PaintEventArgs e)
    {
      // The border is drawn before base painting, so Paint event handlers draw on top of it.
      ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, BorderStyle, BorderSide);

      base.OnPaint(e);
    }

    [Browsable(false)]
    public override bool AutoSize
    {
      // The getter always returns false and the setter always stores false, whatever value is
      // given.
      get { return false; }
      set { base.AutoSize = false; }
    }

    [Browsable(false)]
    public override String Text
    {
      get { return base.Text; }
      set { base.Text = value; }
    }
  }
}

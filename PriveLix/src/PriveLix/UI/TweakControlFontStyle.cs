/*
 * Puts a font style (bold, for example) on a control's current font, and puts it back each time
 * the control's font is changed, so a new face or size keeps the style.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PriveLix.UI
{
  public class TweakControlFontStyle
  {
    private readonly Control control;
    private readonly FontStyle fontStyle;

    private TweakControlFontStyle(Control control, FontStyle fontStyle)
    {
      this.control = control;
      this.fontStyle = fontStyle;
    }

    public static void Attach(Control control, FontStyle fontStyle)
    {
      TweakControlFontStyle tweak = new TweakControlFontStyle(control, fontStyle);
      control.FontChanged += tweak.OnFontChanged;
      tweak.Apply();
    }

    private void OnFontChanged(object sender, EventArgs e)
    {
      Apply();
    }

    /// <summary>
    /// A font already in the style is left alone, which also ends the FontChanged raised by the
    /// assignment here.
    /// </summary>
    private void Apply()
    {
      if (this.control.Font.Style != this.fontStyle)
      {
        this.control.Font = new Font(this.control.Font, this.fontStyle);
      }
    }
  }
}

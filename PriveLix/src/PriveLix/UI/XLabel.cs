/*
 * A label that shortens text too long for one line the way TextTrimming says, for example with an
 * ellipsis in the middle of a path, instead of wrapping or clipping it.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace PriveLix.UI
{
  public class XLabel : Label
  {
    private StringTrimming textTrimming = StringTrimming.None;

    public StringTrimming TextTrimming
    {
      get { return this.textTrimming; }
      set
      {
        this.textTrimming = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Without trimming the label paints itself as usual.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      if (this.textTrimming == StringTrimming.None)
      {
        base.OnPaint(e);
        return;
      }

      using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
      using (Brush brush = new SolidBrush(Enabled ? ForeColor : SystemColors.GrayText))
      {
        format.Trimming = this.textTrimming;
        format.HotkeyPrefix = UseMnemonic ? HotkeyPrefix.Show : HotkeyPrefix.None;
        e.Graphics.DrawString(Text, Font, brush, ClientRectangle, format);
      }
    }
  }
}

/*
 * A control that paints one icon over its client area and takes no focus. Derived classes say
 * which icon through GetIconToDraw; when it returns null, only the background is painted.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PriveLix.UI
{
  public abstract class IconBoxBase : Control
  {
    protected IconBoxBase()
    {
      SetStyle(ControlStyles.Selectable, false);
      SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw, true);
      this.BackColor = Color.Transparent;
      this.TabStop = false;
    }

    protected abstract Icon GetIconToDraw();

    protected override void OnPaint(PaintEventArgs e)
    {
      Icon icon = GetIconToDraw();
      if (icon != null)
      {
        e.Graphics.DrawIcon(icon, ClientRectangle);
      }

      base.OnPaint(e);
    }
  }
}

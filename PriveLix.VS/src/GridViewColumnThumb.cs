/*
 * Shows the horizontal-resize cursor for the whole application while the left button is held on
 * the thumb. The cursor is set before the base handler runs and cleared only after it.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PriveLix.VS
{
    internal sealed class GridViewColumnThumb : Thumb
    {
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.SizeWE;

            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            Mouse.OverrideCursor = null;
        }
    }
}

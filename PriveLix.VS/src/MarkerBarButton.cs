/*
 * Draws a native push-button frame into a given rectangle through the Graphics object's device
 * context.
 */
using System;
using System.Drawing;
using PriveLix.Utils;

namespace PriveLix.VS
{
    internal class MarkerBarButton
    {
        public static void Draw(Graphics g, Rectangle rect)
        {
            Win32.RECT rectangle;
            rectangle.left = rect.Left;
            rectangle.right = rect.Right;
            rectangle.top = rect.Top;
            rectangle.bottom = rect.Bottom;

            // The HDC is released in the finally block, so the Graphics object stays usable even
            // if drawing throws.
            IntPtr hdc = g.GetHdc();
            try
            {
                Win32.DrawFrameControl(hdc, ref rectangle, Win32.DFC_BUTTON, Win32.DFCS_BUTTONPUSH);
            }
            finally
            {
                g.ReleaseHdc(hdc);
            }
        }
    }
}

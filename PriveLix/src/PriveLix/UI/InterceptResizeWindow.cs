/*
 * Watches another window, which ShadowForm covers, through its messages. Once a handle is assigned,
 * every move or resize of that window raises WindowResized, and Size and Location give its client
 * area in screen coordinates.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PriveLix.UI
{
  public delegate void ResizeEventHandler(object sender, EventArgs e);

  public class InterceptResizeWindow : NativeWindow
  {
    private const int WM_MOVE = 0x0003;
    private const int WM_SIZE = 0x0005;

    [StructLayout(LayoutKind.Sequential)]
    private struct RECT
    {
      public int left;
      public int top;
      public int right;
      public int bottom;
    }

    [DllImport("user32.dll")]
    private static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);

    [DllImport("user32.dll")]
    private static extern bool ClientToScreen(IntPtr hWnd, ref Point lpPoint);

    public event ResizeEventHandler WindowResized;

    public Size Size
    {
      get
      {
        RECT rect;
        GetClientRect(Handle, out rect);
        return new Size(rect.right - rect.left, rect.bottom - rect.top);
      }
    }

    public Point Location
    {
      get
      {
        Point location = Point.Empty;
        ClientToScreen(Handle, ref location);
        return location;
      }
    }

    protected override void WndProc(ref Message m)
    {
      base.WndProc(ref m);

      if ((m.Msg == WM_SIZE || m.Msg == WM_MOVE) && WindowResized != null)
      {
        WindowResized(this, EventArgs.Empty);
      }
    }
  }
}

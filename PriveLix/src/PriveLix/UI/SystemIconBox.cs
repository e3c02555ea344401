/*
 * Shows a standard icon from user32.dll, loaded at exactly the control's client size. Setting
 * SystemIcon or resizing the control frees the current handle and loads a new one through
 * LoadImage. GetIconToDraw wraps that handle for drawing. The handle is the class's only native
 * state, and it is released on the next reload and on disposal.
 */
using System.Drawing;

using PriveLix.Utils;

namespace PriveLix.UI
{
  public class SystemIconBox : IconBoxBase
  {
    public enum SystemIcons
    {
      None,
      Application,
      Asterisk,
      Error,
      Exclamation,
      Hand,
      Information,
      Question,
      Warning,
      WinLogo,
    }

    /// <summary>
    /// This handle is loaded once and shared by every instance as the module LoadImage reads icon
    /// resources from.
    /// </summary>
    static readonly System.IntPtr User32DLL = Win32.LoadLibrary("user32.dll");

    SystemIcons systemIcon;
    System.IntPtr iconHandle;

    public SystemIconBox()
    {
      this.iconHandle = System.IntPtr.Zero;
      this.systemIcon = SystemIcons.None;
    }

    public SystemIcons SystemIcon
    {
      get
      {
        return this.systemIcon;
      }
      set
      {
        if (this.systemIcon != value)
        {
          this.systemIcon = value;
          // The icon is reloaded before invalidating, so the repaint sees the new handle.
          UpdateIcon();

          if (this.Handle != System.IntPtr.Zero)
          {
            Invalidate();
          }
        }
      }
    }

    protected override void OnSizeChanged(System.EventArgs e)
    {
      UpdateIcon();

      base.OnSizeChanged(e);
    }

    void UpdateIcon()
    {
      FreeIcon();

      if (this.systemIcon != SystemIcons.None)
      {
        // The size comes from ClientSize, so a 48x48 client area asks LoadImage for a 48x48 icon
        // rather than a default size.
        this.iconHandle = Win32.LoadImage(User32DLL, GetSystemIconResourceId(this.systemIcon), Win32.IMAGE.ICON, this.ClientSize.Width, this.ClientSize.Height, Win32.LR.DEFAULTCOLOR);
      }
    }

    static System.IntPtr GetSystemIconResourceId(SystemIcons systemIcons)
    {
      // Paired names share one resource id: Asterisk and Information both give 104, and Error and
      // Hand both give 103.
      switch (systemIcons)
      {
        case SystemIcons.None:
          return System.IntPtr.Zero;
        case SystemIcons.Application:
          return new System.IntPtr(100);
        case SystemIcons.Asterisk:
        case SystemIcons.Information:
          return new System.IntPtr(104);
        case SystemIcons.Exclamation:
        case SystemIcons.Warning:
          return new System.IntPtr(101);
        case SystemIcons.Error:
        case SystemIcons.Hand:
          return new System.IntPtr(103);
        case SystemIcons.Question:
          return new System.IntPtr(102);
        case SystemIcons.WinLogo:
          return new System.IntPtr(105);
      }
      // This is reached only for values outside the enum, such as a cast integer, and gives the
      // same zero id as None.
      return System.IntPtr.Zero;
    }

    void FreeIcon()
    {
      if (this.iconHandle != System.IntPtr.Zero)
      {
        Win32.DestroyIcon(iconHandle);
        this.iconHandle = System.IntPtr.Zero;
      }
    }

    protected override Icon GetIconToDraw()
    {
      if (this.iconHandle == System.IntPtr.Zero)
      {
        // Null is returned while no icon is held, for example when None is selected.
        return null;
      }

      return Icon.FromHandle(iconHandle);
    }

    protected override void Dispose(bool disposing)
    {
      FreeIcon();

      base.Dispose(disposing);
    }
  }
}

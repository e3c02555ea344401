using System;
using System.Collections.Generic;

namespace PriveLix.VSUI.Interop
{
  /// <summary>
  /// The clickable icons in the status bar of the main window: each added icon gets an id, a
  /// handle and a priority (the order in which the icons stand); clicks on an icon are raised
  /// as Click with the icon's id, the kind of click and the point.
  /// </summary>
  public class StatusBarIcon
  {
    public enum MsgType : uint
    {
      LeftClick = PriveLix.VS.Interop.StatusBarIconMsgType.LEFT_CLICK,
      LeftDoubleClick = PriveLix.VS.Interop.StatusBarIconMsgType.LEFT_DBL_CLICK,
      RightClick = PriveLix.VS.Interop.StatusBarIconMsgType.RIGHT_CLICK,
      RightDoubleClick = PriveLix.VS.Interop.StatusBarIconMsgType.RIGHT_DBL_CLICK,
    }

    public delegate void ClickHandler(int id, MsgType msg, int x, int y);

    public event ClickHandler Click;

    private sealed class Icon
    {
      public IntPtr Handle;
      public int Priority;
    }

    private readonly bool drawBorder;
    private readonly SortedDictionary<int, Icon> icons = new SortedDictionary<int, Icon>();
    private IntPtr mainWindow;
    private int nextId = 1;

    public StatusBarIcon(bool drawBorder)
    {
      this.drawBorder = drawBorder;
    }

    public void Attach(IntPtr mainWindow)
    {
      this.mainWindow = mainWindow;
    }

    public void Detach()
    {
      this.mainWindow = IntPtr.Zero;
      icons.Clear();
    }

    public int AddIcon(IntPtr hIcon, int priority)
    {
      int id = nextId++;
      icons[id] = new Icon { Handle = hIcon, Priority = priority };
      return id;
    }

    public void UpdateIcon(int id, IntPtr hIcon)
    {
      if (icons.TryGetValue(id, out Icon icon))
        icon.Handle = hIcon;
    }

    public void DelIcon(int id)
    {
      icons.Remove(id);
    }

    /// <summary>Raises Click for a click on the icon with the given id; clicks on unknown ids are dropped.</summary>
    public void OnClick(int id, MsgType msg, int x, int y)
    {
      if (icons.ContainsKey(id) && Click != null)
        Click(id, msg, x, y);
    }
  }
}

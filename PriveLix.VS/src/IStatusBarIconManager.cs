/*
 * Declares the status-bar icon service. It has three icon slots (status, lock and info), and each
 * slot takes an icon array with a priority and a current index. A click event reports the slot,
 * the kind of click and the x and y coordinates. Connect takes the main window handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace PriveLix.VS
{
    public delegate void StatusBarClickedDelegate(StatusBarIconType iconType, StatusBarIconEvent iconEvent, int x, int y);

    public enum StatusBarIconType
    {
        Status,
        Lock,
        Info
    }

    public enum StatusBarIconEvent
    {
        LeftClick,
        LeftDoubleClick,
        RightClick,
        RightDoubleClick
    }

    [ComVisible(true), Guid("2B86A677-16A8-4792-BA78-7F32282F24E4")]
    public interface IStatusBarIconManager
    {
        event StatusBarClickedDelegate IconClicked;

        void Connect(IntPtr mainWindow);

        void Disconnect();

        void SetIcons(StatusBarIconType iconType, Icon[] newIcons, int priority);

        void SetCurrentIcon(StatusBarIconType iconType, int index);

        int GetCurrentIcon(StatusBarIconType iconType);
    }
}

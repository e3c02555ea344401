/*
 * Declares showing a tray notification with text, a link, an icon and a persistence flag, and
 * hiding it.
 */
using System;
using System.Windows.Forms;

namespace PriveLix.Core
{
    public interface ITrayIconManager
    {
        void ShowTrayIcon(String title, String message, String hintText, String navigateToUrl, ToolTipIcon icon, bool persistentIcon);

        void HideTrayIcon();
    }
}

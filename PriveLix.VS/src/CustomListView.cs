/*
 * Diverts context-menu messages away from the base list view into OnContextMenu, and passes all
 * other messages through.
 */
using System;
using System.Windows.Forms;

namespace PriveLix.VS
{
    class CustomListView : ListView
    {
        public event ContextMenuDelegate OnContextMenu;
 
		protected override void WndProc(ref Message m)
		{
			// If we get a context menu message (bubbled up from the children),
			// pass its screen position on to the subscribers.
			if (m.Msg == PriveLix.Utils.Win32.WM_CONTEXTMENU)
			{
                // Win32 packs the screen x into lParam's low word and y into its high word, and
                // base.WndProc never sees this message.
                IntPtr lParam = (IntPtr)m.LParam;
				int x = PriveLix.Utils.Win32.LoWord((uint)lParam.ToInt32());
				int y = PriveLix.Utils.Win32.HiWord((uint)lParam.ToInt32());
 
				// Show the context menu.
                if (OnContextMenu != null)
                    OnContextMenu(x, y);
			}
			else
				base.WndProc(ref m);
		}
    }
}

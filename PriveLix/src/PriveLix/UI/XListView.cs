/*
 * Extends the list view to raise events for right-click menu requests and for the combined checked
 * state of all rows, and to keep double-clicks from toggling checkboxes. WndProc sends
 * context-menu and reflected notify messages to handlers. A double-click notification sets a flag
 * so the next hit test reports no row. Single-row checks recompute the combined state, while bulk
 * checks by MarkAllChecked skip that.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using PriveLix.Utils;

namespace PriveLix.UI
{
  public class XListView : ListView
  {
    private const int LVM_HITTEST = 0x1012;

    /// <summary>
    /// True only while MarkAllChecked runs, so OnItemCheck does not report a combined state for
    /// every row it changes.
    /// </summary>
    private bool changingSelectAll;
    /// <summary>
    /// Set by a double-click notification and cleared by the next LVM_HITTEST, which it answers in
    /// place of the base control.
    /// </summary>
    private bool inDoubleClickNotification;

    public delegate void ShowContextMenuDelegate(int x, int y);
    public delegate void CheckAllStateChangedDelegate(CheckState state);

    public event ShowContextMenuDelegate ShowContextMenu;
    public event CheckAllStateChangedDelegate CheckAllStateChanged;

    public XListView()
    {
      this.changingSelectAll = false;
      this.inDoubleClickNotification = false;
    }

    public void MarkAllChecked(bool check)
    {
      // No combined-state event is raised here, and the finally block clears the flag even if a
      // row's check handler throws.
      changingSelectAll = true;
      try
      {
        foreach (ListViewItem listViewItem in Items)
        {
          listViewItem.Checked = check;
        }
      }
      finally
      {
        changingSelectAll = false;
      }
    }

    protected virtual void OnShowContextMenu(ref Message m)
    {
      // The screen x and y come from the low and high words of LParam.
      int x = Win32.LoWord((uint) m.LParam.ToInt32());
      int y = Win32.HiWord((uint) m.LParam.ToInt32());

      if (ShowContextMenu != null)
      {
        ShowContextMenu(x, y);
      }
    }

    protected virtual void OnReflectNotify(ref Message m)
    {
      if (CheckBoxes)
      {
        Win32.NMHDR header = (Win32.NMHDR) Marshal.PtrToStructure(m.LParam, typeof (Win32.NMHDR));
        if (header.code == Win32.NM_DBLCLK)
        {
          inDoubleClickNotification = true;
        }
      }

      // The notification always reaches the base control, so only the following hit test changes.
      base.WndProc(ref m);
    }

    protected override void WndProc(ref Message m)
    {
      switch (m.Msg)
      {
        case Win32.WM_CONTEXTMENU:
        {
          OnShowContextMenu(ref m);
          break;
        }

        case Win32.WM_REFLECT + Win32.WM_NOTIFY:
        {
          OnReflectNotify(ref m);
          break;
        }

        case LVM_HITTEST:
        {
          if (inDoubleClickNotification)
          {
            inDoubleClickNotification = false;
            // A hit test result of -1 means no row was hit, so the double-click toggles no
            // checkbox.
            m.Result = new IntPtr(-1);
          }
          else
          {
            base.WndProc(ref m);
          }
          break;
        }

        default:
        {
          base.WndProc(ref m);
          break;
        }
      }
    }

    protected override void OnItemCheck(ItemCheckEventArgs ice)
    {
      base.OnItemCheck(ice);
      if (!changingSelectAll)
      {
        UpdateCheckAllButton(ice.Index, ice.NewValue);
      }
    }

    private void UpdateCheckAllButton(int index, CheckState newState)
    {
      bool allChecked = true;
      bool allUnchecked = true;

      foreach (ListViewItem listViewItem in Items)
      {
        // ItemCheck fires before the row changes, so its new value replaces its stored one: with
        // rows A and B checked and C being checked, all three count as checked.
        bool state = index == listViewItem.Index ? newState == CheckState.Checked : listViewItem.Checked;
        if (state)
        {
          allUnchecked = false;
        }
        else
        {
          allChecked = false;
        }
      }

      // Update the main checkbox
      CheckState state2;
      if (!allChecked && !allUnchecked)
      {
        state2 = CheckState.Indeterminate;
      }
      else if (allChecked)
      {
        state2 = CheckState.Checked;
      }
      else
      {
        state2 = CheckState.Unchecked;
      }

      if (CheckAllStateChanged != null)
      {
        CheckAllStateChanged(state2);
      }
    }
  }
}

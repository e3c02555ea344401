/*
 * Shows pending-change items in a virtual, owner-drawn, single-column list. Update replaces the
 * item list and restores selection and focus. The control then asks for rows by index and paints
 * them itself, indenting the status image, item image and text by each item's IndentCount.
 * Tooltips over the status image are answered from raw WM_NOTIFY messages, and WM_CONTEXTMENU
 * becomes a ShowContextMenu event with screen coordinates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PriveLix.Core;
using PriveLix.Utils;
using static PriveLix.Utils.Win32;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
  public sealed class PendingChangesListView : ListView
  {
    public delegate void ShowContextMenuDelegate(int x, int y);
    public event ShowContextMenuDelegate ShowContextMenu;

    /// <summary>
    /// WM_CONTEXTMENU carries -1,-1 when the menu is opened from the keyboard instead of by a mouse
    /// click.
    /// </summary>
    private static readonly Point UndefinedPoint = new Point(-1, -1);
    const TextFormatFlags OwnerDrawTextFormatFlags = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;
    private const int TTN_GETDISPINFOW = -530;

    private readonly ColumnHeader columnHeader = new ColumnHeader();
    private IList<IPendingChangesItem> items = new List<IPendingChangesItem>();
    /// <summary>
    /// Widest measured row in pixels, recomputed by DoUpdate. AdjustColumnWidth never makes the
    /// column narrower than this.
    /// </summary>
    private int maxItemWidth;

    public Color ActiveSelectionBackgroundColor = SystemColors.Highlight;
    public Color ActiveSelectionTextColor = SystemColors.HighlightText;
    public Color InactiveSelectionBackgroundColor = SystemColors.Control;
    public Color InactiveSelectionTextColor = SystemColors.WindowText;
    public Color FocusBorderColor = SystemColors.Highlight;
    public Color GrayTextColor = SystemColors.GrayText;

    public PendingChangesListView()
    {
      Columns.AddRange(new[]
          {
              this.columnHeader
          });

      this.BorderStyle = BorderStyle.None;
      this.DoubleBuffered = true;
      this.FullRowSelect = true;
      this.HeaderStyle = ColumnHeaderStyle.None;
      this.HideSelection = false;
      this.Sorting = SortOrder.None;
      this.UseCompatibleStateImageBehavior = false;
      this.View = View.Details;
      // Virtual mode with owner drawing means rows are built from items on demand and painted by
      // OnDrawItem, not by the native control.
      this.VirtualMode = true;
      this.OwnerDraw = true;
    }

    public void Update(IEnumerable<IPendingChangesItem> newItems, int[] newSelectedIndices, int newFocusIndex)
    {
      // BeginUpdate and EndUpdate hold back repainting while the list is replaced. The column
      // width is adjusted afterwards, against the new maxItemWidth.
      BeginUpdate();

      try
      {
        DoUpdate(newItems, newSelectedIndices, newFocusIndex);
      }
      finally
      {
        EndUpdate();
      }

      AdjustColumnWidth();
    }

    public void AdjustToParentClientSize(Size parentClientSize)
    {
      BeginUpdate();

      try 
      {         
        SetBounds(0, 0, parentClientSize.Width, parentClientSize.Height);
        // The column width is recomputed both inside the update block and again after EndUpdate,
        // once the new bounds are in effect.
        AdjustColumnWidth();
      }
      finally 
      {
        EndUpdate();  
      }

      AdjustColumnWidth();
    }

    public void UpdateColorScheme(IUIHost uiHost)
    {
      ForeColor = uiHost.GetTreeViewText();
      BackColor = uiHost.GetTreeViewBackground();

      this.ActiveSelectionBackgroundColor = uiHost.GetTreeViewActiveSelectionBackground();
      this.ActiveSelectionTextColor = uiHost.GetTreeViewActiveSelectionText();
      this.InactiveSelectionBackgroundColor = uiHost.GetTreeViewInactiveSelectionBackground();
      this.InactiveSelectionTextColor = uiHost.GetTreeViewInactiveSelectionText();
      this.FocusBorderColor = uiHost.GetTreeViewFocusBorder();

      this.GrayTextColor = uiHost.GetGrayText();
    }

    protected override void WndProc(ref Message m)
    {
      switch (m.Msg)
      {
        case (int)WindowMessage.WM_NOTIFY:
          {
            NMHDR nmhdr = (NMHDR)m.GetLParam(typeof(NMHDR));
            if (nmhdr.code == TTN_GETDISPINFOW)
            {
              // Any tooltip request is consumed here without reaching the base handler, whether or
              // not text was found.
              string tooltip = GetToolTipAtCursorPosition();

              if (tooltip != null)
              {
                // The notification struct is copied out, given the text, and written back into the
                // sender's memory at LParam.
                NMTTDISPINFO dispinfo = (NMTTDISPINFO)m.GetLParam(typeof(NMTTDISPINFO));
                dispinfo.lpszText = tooltip;
                System.Runtime.InteropServices.Marshal.StructureToPtr(dispinfo, m.LParam, false);
              }
              return;
            }
            break;
          }
        case (int)WindowMessage.WM_CONTEXTMENU:
          {
            OnShowContextMenu(ref m);
            return;
          }
      }

      base.WndProc(ref m);
    }


    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);

      // Ctrl+A selects every virtual index one at a time.
      if (e.KeyCode == Keys.A && e.Control)
      {
        SelectedIndices.Clear();
        for (int i = 0; i < this.VirtualListSize; i++)
        {
          SelectedIndices.Add(i);
        }

        return;
      }

      // Left moves to the nearest earlier row with a smaller IndentCount. For indents 0,1,2,2 with
      // focus on index 3, it skips index 2 and selects index 1. A row at indent 0 finds nothing.
      if (e.KeyCode == Keys.Left && e.Modifiers == Keys.None)
      {
        ListViewItem focusedItem = FocusedItem;
        if (focusedItem != null)
        {
          int indentCount = this.items[focusedItem.Index].IndentCount;
          for (int i = focusedItem.Index - 1; i >= 0; i--)
          {
            if (this.items[i].IndentCount < indentCount)
            {
              SelectItem(i);
              return;
            }
          }
        }
      }
    }


    protected override void OnSearchForVirtualItem(SearchForVirtualItemEventArgs e)
    {
      base.OnSearchForVirtualItem(e);
      PendingChangesSearchHelper.Search(e, items);
    }

    protected override void OnRetrieveVirtualItem(RetrieveVirtualItemEventArgs e)
    {
      base.OnRetrieveVirtualItem(e);

      // The Tag keeps the model item so tooltip hit-testing can read it back from the row.
      IPendingChangesItem pendingChangesItem = items[e.ItemIndex];
      ListViewItem listViewItem = new ListViewItem
      {
          Text = pendingChangesItem.Title,
          ImageIndex = pendingChangesItem.ItemImageIndex,
          Tag = pendingChangesItem,
          StateImageIndex = pendingChangesItem.StatusImageIndex
      };
      e.Item = listViewItem;
    }

    /// <summary>
    /// Painting order matters: background first, then the parent marker and focus border over it,
    /// then the two images, then the text.
    /// </summary>
    protected override void OnDrawItem(DrawListViewItemEventArgs e)
    {
      base.OnDrawItem(e);

      IPendingChangesItem modelItem = items[e.ItemIndex];
      Color backColor = GetItemBackColor(e.Item);

      Color foreColor = GetItemForeColor(e.Item, modelItem);

      using (SolidBrush backBrush = new SolidBrush(backColor))
      {
        e.Graphics.FillRectangle(backBrush, e.Bounds);
      }

      // An unselected row for which IsParentSelected holds gets a 3-pixel highlight-coloured bar
      // just inside its left edge.
      if (!e.Item.Selected && IsParentSelected(modelItem))
      {
        using (Brush parentSelectionBrush = new SolidBrush(GetHighlightColor()))
        {
          e.Graphics.FillRectangle(parentSelectionBrush, e.Bounds.Left + 1, e.Bounds.Top + 1, 3, e.Bounds.Height - 2);
        }
      }

      if (Focused && e.Item.Focused)
      {
        using (Pen pen = new Pen(FocusBorderColor, 1))
        {
          Rectangle rect = e.Bounds;
          // DrawRectangle covers one pixel beyond width and height, so shrinking both by one keeps
          // the border inside the row.
          rect.Width -= 1;
          rect.Height -= 1;
          e.Graphics.DrawRectangle(pen, rect);
        }
      }

      Point stateImagePosition = new Point(e.Bounds.X + GetHorizontalOffsetForStatusImage(modelItem), e.Bounds.Y + (e.Bounds.Height - StateImageList.ImageSize.Height) / 2);
      StateImageList.Draw(e.Graphics, stateImagePosition, modelItem.StatusImageIndex);

      Point itemImagePosition = new Point(e.Bounds.X + GetHorizontalOffsetForItemImage(modelItem), e.Bounds.Y + (e.Bounds.Height - SmallImageList.ImageSize.Height) / 2);
      SmallImageList.Draw(e.Graphics, itemImagePosition, modelItem.ItemImageIndex);

      int textLeftOffset = GetHorizontalOffsetForText(modelItem);
      Rectangle textBounds = new Rectangle(e.Bounds.X + textLeftOffset, e.Bounds.Y, e.Bounds.Width - textLeftOffset, e.Bounds.Height);
      TextFormatFlags textFlags = OwnerDrawTextFormatFlags;
      if ((modelItem.Style & PendingChangesItemStyle.PathEllipsis) == PendingChangesItemStyle.PathEllipsis)
      {
        textFlags |= TextFormatFlags.PathEllipsis;
        // Path-ellipsis text is fitted to the control width minus a scroll bar, not to the column,
        // which may be wider. GetMaxItemWidth leaves these rows out.
        textBounds.Width = Size.Width - SystemInformation.VerticalScrollBarWidth - textLeftOffset;
      }

      TextRenderer.DrawText(e.Graphics, e.Item.Text, Font, textBounds, foreColor, textFlags);
    }

    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);
      Invalidate();
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      Invalidate();
    }

    protected override void OnSelectedIndexChanged(EventArgs e)
    {
      base.OnSelectedIndexChanged(e);
      // The parent marker on other rows depends on the selection, so the whole list repaints, not
      // only the changed rows.
      Invalidate();
    }

    /// <summary>
    /// Replaces the selection with one row, focuses it and scrolls it into view. The index must lie
    /// within the virtual list.
    /// </summary>
    public void SelectItem(int index)
    {
      SelectedIndices.Clear();
      SelectedIndices.Add(index);
      FocusedItem = this.Items[index];
      EnsureVisible(index);
    }

    private bool IsParentSelected(IPendingChangesItem item)
    {
      foreach (int selectedIndex in SelectedIndices)
      {
        if (FileUtils.IsPathDescendant(this.items[selectedIndex].FullPath, item.FullPath))
        {
          return true;
        }
      }

      return false;
    }

    private void DoUpdate(IEnumerable<IPendingChangesItem> newItems, IEnumerable<int> newSelectedIndices, int newFocusIndex)
    {
      // The list and VirtualListSize change before any index is applied, so selection and focus
      // indices refer to the new items and must lie within their count. A focus index of -1 leaves
      // focus as it is.
      items = new List<IPendingChangesItem>(newItems);
      VirtualListSize = items.Count;
      maxItemWidth = GetMaxItemWidth();

      SelectedIndices.Clear();
      foreach (int index in newSelectedIndices)
      {
        SelectedIndices.Add(index);
      }

      if (newFocusIndex != -1)
      {
        FocusedItem = Items[newFocusIndex];
      }

      Refresh();
    }

    private void AdjustColumnWidth()
    {
      if (Columns.Count == 1)
      {
        // Example: a widest row of 300 and a client width of 250 give a 300-pixel column with
        // horizontal scrolling. A widest row of 100 gives 250, filling the client.
        Columns[0].Width = Math.Max(this.maxItemWidth, ClientSize.Width);
      }
    }

    private Color GetHighlightColor()
    {
      return (Focused) ? this.ActiveSelectionBackgroundColor : this.InactiveSelectionBackgroundColor;
    }

    private Color GetItemBackColor(ListViewItem item)
    {
      return item.Selected ? GetHighlightColor() : item.BackColor;
    }

    private Color GetItemForeColor(ListViewItem listViewItem, IPendingChangesItem modelItem)
    {
      if (listViewItem.Selected && Focused)
        return ActiveSelectionTextColor;
      if (!listViewItem.Selected && ((modelItem.Style & PendingChangesItemStyle.GrayedText) != 0))
        return GrayTextColor;

      return listViewItem.Selected ? InactiveSelectionTextColor : ForeColor;
    }

    private string GetToolTipAtCursorPosition()
    {
      Point location = PointToClient(Cursor.Position);
      ListViewHitTestInfo info = this.HitTest(location);
      if (info.Item != null)
      {
        IPendingChangesItem item = (IPendingChangesItem)info.Item.Tag;
        // A tooltip shows only while the cursor is over the status image, from its left offset up
        // to the item image offset.
        if (location.X >= GetHorizontalOffsetForStatusImage(item) && location.X <= GetHorizontalOffsetForItemImage(item))
        {
          return item.Tooltip;
        }
      }

      return null;
    }

    /// <summary>
    /// Offsets are from the row's left edge. With 16-pixel images and IndentCount 2, the status
    /// image starts at 4+32=36, the item image at 36+16+3=55, and the text at 55+16+2=73.
    /// </summary>
    private int GetHorizontalOffsetForStatusImage(IPendingChangesItem item)
    {
      int result = 4;
      result += SmallImageList.ImageSize.Width * item.IndentCount;
      return result;
    }

    private int GetHorizontalOffsetForItemImage(IPendingChangesItem item)
    {
      return GetHorizontalOffsetForStatusImage(item) + StateImageList.ImageSize.Width + 3;
    }

    private int GetHorizontalOffsetForText(IPendingChangesItem item)
    {
      return GetHorizontalOffsetForItemImage(item) + SmallImageList.ImageSize.Width + GetHorizontalTextPadding(item);
    }

    private int GetHorizontalTextPadding(IPendingChangesItem item)
    {
      return 2;
    }

    /// <summary>
    /// Returns 0 for an empty list. Text is measured without a width limit, and padding is added
    /// again after the text offset, so a 100-pixel title at offset 73 needs 175.
    /// </summary>
    private int GetMaxItemWidth()
    {
      if (this.items.Count == 0)
        return 0;

      int maxWidth = 0;
      using (Graphics graphics = CreateGraphics())
      {
        foreach (IPendingChangesItem item in this.items)
        {
          if ((item.Style & PendingChangesItemStyle.PathEllipsis) == 0)
          {
            Size proposedSize = new Size(Int32.MaxValue, Int32.MaxValue);
            Size requiredSize = TextRenderer.MeasureText(graphics, item.Title, Font, proposedSize, OwnerDrawTextFormatFlags);
            maxWidth = Math.Max(maxWidth, requiredSize.Width + GetHorizontalOffsetForText(item) + GetHorizontalTextPadding(item));
          }
        }
      }

      return maxWidth;
    }

    private void OnShowContextMenu(ref Message m)
    {
      // The Point(int) constructor takes X from the low word and Y from the high word of LParam;
      // both are screen coordinates.
      Point p = new Point(m.LParam.ToInt32());
      if (p == UndefinedPoint)
      {
        if (SelectedIndices.Count == 0)
          return;

        int index = SelectedIndices[0];
        Rectangle rowRect = this.GetItemRect(index);
        // Places the menu 10 pixels into the first selected row at its vertical middle. It falls
        // back to the client's top-left corner when that point is scrolled out of view.
        p.X = rowRect.X + 10;
        p.Y = rowRect.Y + (rowRect.Height / 2);

        Rectangle visibleRect = ClientRectangle;
        if (!visibleRect.Contains(p))
        {
          p.X = this.ClientRectangle.Left;
          p.Y = this.ClientRectangle.Top;
        }

        p = PointToScreen(p);
      }
      if (ShowContextMenu != null)
        ShowContextMenu(p.X, p.Y);
    }

  }
}

/*
 * A rich text box for lines of the form "caption<TAB>value". Whenever the text changes, one tab
 * stop is set just past the widest caption, so all values start in one column.
 */
using System;
using System.Windows.Forms;

namespace PriveLix.UI
{
  public class TabbedRichTextBox : RichTextBox
  {
    /// <summary>
    /// Space in pixels between the widest caption and the value column.
    /// </summary>
    private const int ColumnGap = 8;

    protected override void OnTextChanged(EventArgs e)
    {
      base.OnTextChanged(e);

      int captionWidth = 0;
      foreach (string line in Lines)
      {
        int tab = line.IndexOf('\t');
        if (tab > 0)
        {
          captionWidth = Math.Max(captionWidth, TextRenderer.MeasureText(line.Substring(0, tab), Font).Width);
        }
      }

      if (captionWidth > 0)
      {
        SelectAll();
        SelectionTabs = new int[] { captionWidth + ColumnGap };
        Select(0, 0);
      }
    }
  }
}

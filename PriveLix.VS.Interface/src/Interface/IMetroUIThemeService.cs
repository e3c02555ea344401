/*
 * Supplies the theme colors a tree view draws with: normal text and background, active and
 * inactive selection, the focus border, and gray text.
 */
using System.Drawing;

namespace PriveLix.VS.Interface
{
    public interface IMetroUIThemeService
    {
        Color GetTreeViewText();
        Color GetTreeViewBackground();

        Color GetTreeViewActiveSelectionText();
        Color GetTreeViewActiveSelectionBackground();

        Color GetTreeViewInactiveSelectionBackground();
        Color GetTreeViewInactiveSelectionText();

        Color GetTreeViewFocusBorder();

        Color GetGrayText();
    }
}

/*
 * Supplies the host's UI font and tree-view colors; SettingsChanged signals that they may have
 * changed, so callers read them again.
 */
using System;
using System.Drawing;

namespace PriveLix.VS.Interface
{
    public interface IUIHost
    {
        event EventHandler SettingsChanged;
        Font GetUIFont();

        Color GetTreeViewBackground();
        Color GetTreeViewText();

        Color GetTreeViewActiveSelectionBackground();
        Color GetTreeViewActiveSelectionText();

        Color GetTreeViewInactiveSelectionBackground();
        Color GetTreeViewInactiveSelectionText();

        Color GetTreeViewFocusBorder();
       
        Color GetGrayText();
    }
}

/*
 * Colours windows from the Windows system palette instead of a theme. SystemColors reads the
 * current system settings on each access, so after a colour-change broadcast raises
 * SettingsChanged, calling these getters again returns the new values.
 */
using System.Drawing;
using Microsoft.VisualStudio.Shell.Interop;

namespace PriveLix.VS
{ 
    public class UIHost : AbstractUIHost
    {
        public UIHost(IVsShell shell, IUIHostLocale hostLocale)
            : base(shell, hostLocale)
        {
        }

        #region Colors overrides

        public override Color GetTreeViewBackground()
        {
            return SystemColors.Window;
        }

        public override Color GetTreeViewText()
        {
            return SystemColors.WindowText;
        }

        public override Color GetTreeViewActiveSelectionBackground()
        {
            return SystemColors.Highlight;
        }

        public override Color GetTreeViewActiveSelectionText()
        {
            return SystemColors.HighlightText;
        }

        public override Color GetTreeViewInactiveSelectionBackground()
        {
            // Unfocused selection uses the control face colour with normal window text rather than
            // the highlight pair.
            return SystemColors.Control;
        }

        public override Color GetTreeViewInactiveSelectionText()
        {
            return SystemColors.WindowText;
        }

        public override Color GetTreeViewFocusBorder()
        {
            // The focus border shares the active-selection highlight colour.
            return SystemColors.Highlight;
        }

        public override Color GetGrayText()
        {
            return SystemColors.GrayText;
        }

        #endregion
    }
}

/*
 * Gives windows the colours of the current Visual Studio theme by forwarding every colour getter
 * to the theme service, while font lookup and the SettingsChanged event come unchanged from
 * AbstractUIHost. No colour is cached, so each call reflects whatever the service returns at that
 * moment.
 */
using System.Drawing;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{ 
    public class MetroUIHost : AbstractUIHost
    {
        /// <summary>
        /// Source of all eight colours; set once in the constructor and never replaced.
        /// </summary>
        private readonly IMetroUIThemeService metroUIThemeService;

        /// <summary>
        /// shell and hostLocale go to the base class for the broadcast subscription and the dialog
        /// font; only the theme service is kept here.
        /// </summary>
        public MetroUIHost(IVsShell shell, IUIHostLocale hostLocale, IMetroUIThemeService metroUIThemeService)
            : base(shell, hostLocale)
        {
            this.metroUIThemeService = metroUIThemeService;
        }

        #region Colors overrides

        public override Color GetTreeViewBackground()
        {
            return this.metroUIThemeService.GetTreeViewBackground();
        }

        public override Color GetTreeViewText()
        {
            return this.metroUIThemeService.GetTreeViewText();
        }

        public override Color GetTreeViewActiveSelectionBackground()
        {
            return this.metroUIThemeService.GetTreeViewActiveSelectionBackground();
        }

        public override Color GetTreeViewActiveSelectionText()
        {
            return this.metroUIThemeService.GetTreeViewActiveSelectionText();
        }

        public override Color GetTreeViewInactiveSelectionBackground()
        {
            return this.metroUIThemeService.GetTreeViewInactiveSelectionBackground();
        }

        public override Color GetTreeViewInactiveSelectionText()
        {
            return this.metroUIThemeService.GetTreeViewInactiveSelectionText();
        }

        public override Color GetTreeViewFocusBorder()
        {
            return this.metroUIThemeService.GetTreeViewFocusBorder();
        }

        public override Color GetGrayText()
        {
            return this.metroUIThemeService.GetGrayText();
        }

        #endregion
    }
}

/*
 * Supplies the IDE's current theme colours as GDI System.Drawing.Color values for tree views and
 * greyed text by looking up the shell's themed brush keys. Every getter shares one lazily created
 * IVsUIShell5. The first colour request resolves it from the service provider, and later requests
 * reuse it.
 */
using System;
using System.Drawing;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.VS.Interface;

namespace PriveLix.VS {
    public class MetroUIThemeService : IMetroUIThemeService, SMetroUIThemeService {
        private readonly IServiceProvider serviceProvider;
        /// <summary>
        /// Created with isThreadSafe set to true, so concurrent first calls run GetUIShell only
        /// once and all receive the same shell instance.
        /// </summary>
        private readonly Lazy<IVsUIShell5> uiShell;

        private IVsUIShell5 GetUIShell() {
            return (IVsUIShell5)serviceProvider.GetService(typeof(SVsUIShell));
        }

        /// <summary>
        /// The constructor never touches the shell, so the lookup is deferred until a colour is
        /// first requested.
        /// </summary>
        public MetroUIThemeService(IServiceProvider serviceProvider) {
            this.serviceProvider = serviceProvider;
            this.uiShell = new Lazy<IVsUIShell5>(GetUIShell, true);
        }

        /// <summary>
        /// Nothing here caches colours, so each call queries the shell again and reflects the theme
        /// active at that moment.
        /// </summary>
        public Color GetTreeViewText() {
            return VsColors.GetThemedGDIColor(uiShell.Value, Microsoft.VisualStudio.PlatformUI.TreeViewColors.BackgroundTextBrushKey);
        }

        public Color GetTreeViewBackground() {
            return VsColors.GetThemedGDIColor(uiShell.Value, Microsoft.VisualStudio.PlatformUI.TreeViewColors.BackgroundBrushKey);
        }

        public Color GetTreeViewActiveSelectionText() {
            return VsColors.GetThemedGDIColor(uiShell.Value, Microsoft.VisualStudio.PlatformUI.TreeViewColors.SelectedItemActiveTextBrushKey);
        }

        public Color GetTreeViewActiveSelectionBackground() {
            return VsColors.GetThemedGDIColor(uiShell.Value, Microsoft.VisualStudio.PlatformUI.TreeViewColors.SelectedItemActiveBrushKey);
        }

        public Color GetTreeViewInactiveSelectionBackground() {
            return VsColors.GetThemedGDIColor(uiShell.Value, Microsoft.VisualStudio.PlatformUI.TreeViewColors.SelectedItemInactiveBrushKey);
        }

        public Color GetTreeViewInactiveSelectionText() {
            return VsColors.GetThemedGDIColor(uiShell.Value, Microsoft.VisualStudio.PlatformUI.TreeViewColors.SelectedItemInactiveTextBrushKey);
        }

        public Color GetTreeViewFocusBorder() {
            return VsColors.GetThemedGDIColor(uiShell.Value, Microsoft.VisualStudio.PlatformUI.TreeViewColors.FocusVisualBorderBrushKey);
        }

        /// <summary>
        /// Comes from EnvironmentColors rather than TreeViewColors, so it matches greyed text used
        /// elsewhere in the IDE.
        /// </summary>
        public Color GetGrayText() {
            return VsColors.GetThemedGDIColor(uiShell.Value, Microsoft.VisualStudio.PlatformUI.EnvironmentColors.SystemGrayTextBrushKey);
        }
    }
}

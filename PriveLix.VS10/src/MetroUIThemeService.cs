/*
 * Holds a service provider and a lazily resolved UI shell for theme lookups, plus a theme resource
 * key for the GrayText foreground brush. The shell is fetched only when the Lazy is first read.
 */
using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.VS;
using PriveLix.VS.Interface;

namespace PriveLix.VS10
{
    public class MetroUIThemeService : IMetroUIThemeService, SMetroUIThemeService
    {
        /// <summary>
        /// Pairs a theme category GUID with the GrayText name and the foreground brush type; it is
        /// static, so all instances share it.
        /// </summary>
        private static readonly ThemeResourceKey GrayTextBrushKey = new ThemeResourceKey(new Guid(0x624ed9c3, 0xbdfd, 0x41fa, 0x96, 0xc3, 0x7c, 0x82, 0x4e, 0xa3, 0x2e, 0x3d), "GrayText", ThemeResourceKeyType.ForegroundBrush);

        private readonly IServiceProvider serviceProvider;
        private readonly Lazy<IVsUIShell5> uiShell;

        private IVsUIShell5 GetUIShell()
        {
            return (IVsUIShell5)this.serviceProvider.GetService(typeof(SVsUIShell));
        }

        public MetroUIThemeService(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            this.uiShell = new Lazy<IVsUIShell5>(GetUIShell, true);
        }
    }
}

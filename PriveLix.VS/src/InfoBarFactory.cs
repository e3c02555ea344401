/*
 * Builds a Visual Studio info bar with a message, an icon and one hyperlink, and shows it in the
 * main window. The public method turns the text and link into spans, maps the icon to a moniker
 * and wraps both in a model. It then asks the shell for the main window's info bar host and passes
 * the created UI element and that host to InfoBar.Show. The object that call returns goes back to
 * the caller.
 */
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Imaging;
using Microsoft.VisualStudio.Imaging.Interop;
using System.Runtime.CompilerServices;
using PriveLix.VS.Interface;
using I = PriveLix.VS.Interface;
namespace PriveLix.VS {
    class InfoBarFactory : I.IInfoBarFactory {
        readonly IVsInfoBarUIFactory infoBarUIFactory;
        readonly IVsShell vsShell;
        public InfoBarFactory(IVsInfoBarUIFactory infoBarUIFactory, IVsShell vsShell) {
            this.infoBarUIFactory = infoBarUIFactory;
            this.vsShell        = vsShell;
        }
        // The info bar of the Visual Studio main window.
        public I.IInfoBar CreateLicenseNotificationInfoBar(I.InfoBarIcon icon, string text, string actionLink) {
            // Throws when called off the UI thread, which the shell and info bar services below
            // require.
            ThreadHelper.ThrowIfNotOnUIThread();
            var spans = new IVsInfoBarTextSpan[] {
                new InfoBarTextSpan(text),
                new InfoBarTextSpan("\u2000"),
                new InfoBarHyperlink(actionLink)
            };
            var infoBarModel = new InfoBarModel(spans, GetImageMoniker(icon), isCloseButtonVisible: true);
            // A failing HRESULT from GetProperty becomes an exception, so no info bar is created
            // when the host can't be fetched.
            Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(this.vsShell.GetProperty((int)__VSSPROPID7.VSSPROPID_MainWindowInfoBarHost, out var host));
            return InfoBar.Show(this.infoBarUIFactory.CreateInfoBar(infoBarModel), (IVsInfoBarHost)host);
        }
        static ImageMoniker GetImageMoniker(I.InfoBarIcon icon) {
            switch (icon) {
                case I.InfoBarIcon.None:                    return KnownMonikers.None;
                case I.InfoBarIcon.StatusInformation:       return KnownMonikers.StatusInformation;
                case I.InfoBarIcon.StatusWarning:           return KnownMonikers.StatusWarning;
                case I.InfoBarIcon.StatusError:             return KnownMonikers.StatusError;
                // Enum values not listed above fall back to no icon, the same as None.
                default:                                    return KnownMonikers.None;
            }
        }
    }
}

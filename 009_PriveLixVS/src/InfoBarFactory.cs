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
        static ImageMoniker GetImageMoniker(I.InfoBarIcon icon) {
            switch (icon) {
                case I.InfoBarIcon.None:                    return KnownMonikers.None;
                case I.InfoBarIcon.StatusInformation:       return KnownMonikers.StatusInformation;
                case I.InfoBarIcon.StatusWarning:           return KnownMonikers.StatusWarning;
                case I.InfoBarIcon.StatusError:             return KnownMonikers.StatusError;
                default:                                    return KnownMonikers.None;
            }
        }
    }
}

/*
 * Looks up the window frame that hosts a text view by walking COM interfaces. It takes the view's
 * site as IUnknown, turns it into an OLE service provider and asks that provider for the
 * SVsWindowFrame service. Every failed step and every exception ends in null, so callers only
 * check for null.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace PriveLix.VS
{
    public abstract class TextViewUtils
    {
        #region Public Functions

        #region GetFrame

        public static IVsWindowFrame GetFrame(IVsTextView view) {
            try {
                IObjectWithSite objectWithSite = view as IObjectWithSite;
                if (objectWithSite == null) {
                    return null;
                }

                Guid serviceGuid = new Guid("{00000000-0000-0000-C000-000000000046}"); // SID_SUnknown
                IntPtr objectPtr;
                objectWithSite.GetSite(ref serviceGuid, out objectPtr);

                Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider = Marshal.GetObjectForIUnknown(objectPtr) as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
                // The runtime wrapper keeps its own reference, so the raw pointer from GetSite is
                // released at once to keep the count balanced.
                Marshal.Release(objectPtr);
                if (serviceProvider == null) {
                    return null;
                }

                serviceGuid = typeof(SVsWindowFrame).GUID;
                Guid interfaceGuid = typeof(IVsWindowFrame).GUID;
                IntPtr pUnk;
                // Any result other than S_OK, even S_FALSE, is treated as failure.
                int hr = serviceProvider.QueryService(ref serviceGuid, ref interfaceGuid, out pUnk);
                if (hr != VSConstants.S_OK) {
                    return null;
                }

                IVsWindowFrame result = Marshal.GetObjectForIUnknown(pUnk) as IVsWindowFrame;
                Marshal.Release(pUnk);
                return result;
            } catch {
                return null;
            }
        }

        #endregion
        #endregion
    }
}

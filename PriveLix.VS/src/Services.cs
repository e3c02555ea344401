/*
 * Wraps the host's service container and exposes each editor and add-in service as a typed
 * property that looks the service up again on every read, with nothing cached. The constructor
 * takes the OLE service provider from the container once and keeps both. Almost every property
 * goes through the private GetService helper, which asks the container and casts the result. The
 * status bar alone is fetched through the OLE provider's QueryService and turned from a raw COM
 * pointer into a managed object.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE;
using Microsoft.VisualStudio.TextManager.Interop;
using PriveLix.VS.Interface;
using Microsoft.VisualStudio.VSIP;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace PriveLix.VS {
  public class Services {
    private readonly IServiceContainer serviceContainer;
    private readonly IServiceProvider serviceProvider;

    public Services(IServiceContainer serviceContainer) {
      this.serviceContainer = serviceContainer;
      // The OLE provider is resolved only once, here; StatusBar uses this stored value rather than
      // asking the container again.
      this.serviceProvider = (IServiceProvider)serviceContainer.GetService(typeof(IServiceProvider));
    }

    public IServiceProvider ServiceProvider {
      get {
        return this.serviceProvider;
      }
    }

    public IServiceContainer ServiceContainer {
      get {
        return this.serviceContainer;
      }
    }

    /// <summary>
    /// The service is requested under the DTE type key but cast to the _DTE interface that callers
    /// work with.
    /// </summary>
    public _DTE DTE {
      get {
        return (_DTE)this.GetService(typeof(DTE));
      }
    }
    public IVsShell Shell {
      get {
        return (IVsShell)this.GetService(typeof(SVsShell));
      }
    }
    public IVsUIShell UIShell {
      get {
        return (IVsUIShell)this.GetService(typeof(SVsUIShell));
      }
    }
    public IVsSolution Solution {
      get {
        return (IVsSolution)this.GetService(typeof(SVsSolution));
      }
    }
    public IVsTextManager TextManager {
      get {
        return (IVsTextManager)this.GetService(typeof(SVsTextManager));
      }
    }
    public IQuickDiffService QuickDiffService {
      get {
        return (IQuickDiffService)this.GetService(typeof(SQuickDiffService));
      }
    }
    public IStatusBarIconManager PriveLixStatusBarIconManager {
      get {
        return (IStatusBarIconManager)this.GetService(typeof(SStatusBarIconManager));
      }
    }
    public IVsRunningDocumentTable RunningDocumentTable {
      get {
        return (IVsRunningDocumentTable)this.GetService(typeof(SVsRunningDocumentTable));
      }
    }
    public IVsFontAndColorStorage FontAndColorStorage {
      get {
        return (IVsFontAndColorStorage)this.GetService(typeof(SVsFontAndColorStorage));
      }
    }
    /// <summary>
    /// This lookup uses the interface type itself as the key rather than a separate service type,
    /// and so does RegisterScciProvider.
    /// </summary>
    public IVsMonitorSelection MonitorSelection {
      get {
        return (IVsMonitorSelection)this.GetService(typeof(IVsMonitorSelection));
      }
    }
    public IVsOutputWindow OutputWindow {
      get {
        return (IVsOutputWindow)this.GetService(typeof(SVsOutputWindow));
      }
    }
    public IVsTrackProjectDocuments2 TrackProjectDocuments2 {
      get {
        return (IVsTrackProjectDocuments2)this.GetService(typeof(SVsTrackProjectDocuments));
      }
    }
    public IVsFileChangeEx FileChangeEx {
      get {
        return (IVsFileChangeEx)this.GetService(typeof(SVsFileChangeEx));
      }
    }
    public IVsUIShellOpenDocument UIShellOpenDocument {
      get {
        return (IVsUIShellOpenDocument)this.GetService(typeof(SVsUIShellOpenDocument));
      }
    }
    public IOleCommandTarget HostCommandDispatcher {
      get {
        return (IOleCommandTarget)this.GetService(typeof(SUIHostCommandDispatcher));
      }
    }

    public IVsStatusbar StatusBar {
      get {
        // The service GUID selects which service to ask for and the interface GUID selects which
        // interface pointer comes back.
        Guid serviceGuid = typeof(SVsStatusbar).GUID;
        Guid iid = typeof(IVsStatusbar).GUID;
        int hr;
        IntPtr pvsb;
        hr = serviceProvider.QueryService(ref serviceGuid, ref iid, out pvsb);
        // A failing HRESULT is turned into an exception here, so the pointer below is only used
        // after a successful query.
        NativeMethods.ThrowOnFailure(hr);
        // The raw IUnknown pointer is wrapped in a managed runtime callable wrapper so the COM
        // status bar can be called as IVsStatusbar.
        try {
          return (IVsStatusbar)Marshal.GetObjectForIUnknown(pvsb);
        } finally {
          Marshal.Release(pvsb);
        }
      }
    }
    public IVsRegisterScciProvider RegisterScciProvider {
      get {
        return (IVsRegisterScciProvider)this.GetService(typeof(IVsRegisterScciProvider));
      }
    }
    public IInternalDiffService InternalDiffService {
      get {
        return (IInternalDiffService)this.GetService(typeof(SInternalDiffService));
      }
    }
    public IInternalMergeService InternalMergeService {
      get {
        return (IInternalMergeService)this.GetService(typeof(SInternalMergeService));
      }
    }
    public IMetroUIThemeService MetroUIThemeService {
      get {
        return (IMetroUIThemeService)this.GetService(typeof(SMetroUIThemeService));
      }
    }
    public IPreviewTabService PreviewTabService {
      get {
        return (IPreviewTabService)this.GetService(typeof(SPreviewTabService));
      }
    }
    public IVsGuidTable GuidTable {
      get {
        return (IVsGuidTable)this.GetService(typeof(SVsGuidTable));
      }
    }

    public IMainMenuService MainMenuService {
      get {
        return (IMainMenuService)this.GetService(typeof(SMainMenuService));
      }
    }

    /// <summary>
    /// Each property casts this result directly: a null result becomes a null property value, while
    /// an object lacking the requested interface throws InvalidCastException.
    /// </summary>
    private object GetService(Type serviceType) {
      object result = this.serviceContainer.GetService(serviceType);
      return result;
    }

    public Microsoft.VisualStudio.ComponentModelHost.IComponentModel ComponentModel {
      get {
        return (Microsoft.VisualStudio.ComponentModelHost.IComponentModel)this.GetService(typeof(Microsoft.VisualStudio.ComponentModelHost.SComponentModel));
      }
    }

    public IVsSolutionPersistence SolutionPersistence {
      get {
        return (IVsSolutionPersistence)this.GetService(typeof(SVsSolutionPersistence));
      }
    }

    public IUIHostLocale UIHostLocale {
      get {
        return (IUIHostLocale)this.GetService(typeof(SUIHostLocale));
      }
    }
  }
}

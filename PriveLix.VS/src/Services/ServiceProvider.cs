/*
 * Holds a fixed set of service objects, keyed by the GUID of each object's runtime type, and
 * exposes them in two ways: by registering them with a managed IServiceContainer, and by answering
 * COM IServiceProvider lookups. Initialize and Deinitialize take the container, so passing the
 * same one to both removes what was added.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel.Design;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace PriveLix.VS.Services
{
  public class ServiceProvider : Microsoft.VisualStudio.OLE.Interop.IServiceProvider
  {
    private Hashtable services;

    public ServiceProvider(params object[] serviceInstances)
    {
      this.services = new Hashtable();
      foreach (object service in serviceInstances)
      {
        // Two instances of the same type share a GUID, so Hashtable.Add throws ArgumentException
        // on the second one.
        this.services.Add(service.GetType().GUID, service);
      }
    }

    public void Initialize(IServiceContainer serviceContainer)
    {
      foreach (DictionaryEntry entry in services)
      {
        // Each service is registered under its concrete type with promote set to true, so the
        // container passes the registration up to its parent container.
        serviceContainer.AddService(entry.Value.GetType(), entry.Value, true);
      }
    }

    public void Deinitialize(IServiceContainer serviceContainer)
    {
      foreach (DictionaryEntry entry in services)
      {
        serviceContainer.RemoveService(entry.Value.GetType(), true);
      }
    }

    public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
    {
      // The riid is never consulted: the caller gets the object's IUnknown and must query it for
      // the interface it wants, while an unknown GUID makes the Hashtable indexer return null.
      object service = services[guidService];
      if (service != null)
      {
        ppvObject = Marshal.GetIUnknownForObject(service);
        return VSConstants.S_OK;
      }
      ppvObject = IntPtr.Zero;
      return VSConstants.E_NOINTERFACE;
    }
  }
}

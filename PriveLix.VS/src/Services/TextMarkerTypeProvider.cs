/*
 * Supplies package-defined text marker types by GUID: one each for added, changed and deleted
 * lines and one incremental type. The constructor builds a single instance of each, keyed by its
 * type's GUID, and calls InitDefaultColor on every one with the font and colour storage before any
 * lookup can happen. GetTextMarkerType then hands out those same shared instances.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.ComponentModel.Design;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;

namespace PriveLix.VS.Services
{
  /// <summary>
  /// ServiceProvider keys each service by GetType().GUID, so an instance of this class is found
  /// there under this GUID.
  /// </summary>
  [Guid("A366712E-E2BE-4cc9-8CA8-72FB27BD4DAA")]
  public class TextMarkerTypeProvider : IVsTextMarkerTypeProvider
  {
    private Hashtable markerTypes;

    public TextMarkerTypeProvider(IVsFontAndColorStorage fontAndColorStorage)
    {
      this.markerTypes = new Hashtable();

      markerTypes.Add(typeof(LineAddedMarkerType).GUID, new LineAddedMarkerType());
      markerTypes.Add(typeof(LineChangedMarkerType).GUID, new LineChangedMarkerType());
      markerTypes.Add(typeof(LineDeletedMarkerType).GUID, new LineDeletedMarkerType());
      markerTypes.Add(typeof(IncrementalMarkerType).GUID, new IncrementalMarkerType());
      
      // Values are cast to LineMarkerType, so an entry of any other type would throw
      // InvalidCastException here.
      foreach (LineMarkerType markerType in this.markerTypes.Values)
      {
        markerType.InitDefaultColor(fontAndColorStorage);
      }
    }

    public int GetTextMarkerType(ref Guid pguidMarker, out IVsPackageDefinedTextMarkerType ppMarkerType)
    {
      // An unknown GUID yields null from the Hashtable, and the as cast yields null for an entry
      // lacking the interface, so both cases return E_FAIL with ppMarkerType null.
      ppMarkerType = markerTypes[pguidMarker] as IVsPackageDefinedTextMarkerType;
      if (ppMarkerType == null)
      {
        return VSConstants.E_FAIL;
      }
      return VSConstants.S_OK;
    }
  }
}

/*
 * Looks up running documents and saves them through the running document table. Lookups use the
 * newer table interface when it is there, and otherwise fall back to the older locking lookup.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.VSIP;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using System.Runtime.InteropServices;

namespace PriveLix.VS {
  internal static class RunningDocumentTable {
    private const int OLE_E_PROMPTSAVECANCELLED = unchecked((int)0x8004000C);
    private const uint RDTA_PendingInitialization = 0x40000;

    public static bool TryGetDocumentHierarchyItem(
      IVsRunningDocumentTable rdt,
      string mkDocument,
      out uint docCookie,
      out IVsHierarchy hierarchy,
      out uint itemId) {

      // Locals gather the results so that on a false return every out value is zero or null, even
      // if the core lookup had already filled in a cookie.
      uint cookie = 0;
      IVsHierarchy h = null;
      uint id = 0;

      if (GetDocumentHierarchyItemCore(rdt, mkDocument, ref cookie, ref h, ref id)) {
        docCookie = cookie;
        hierarchy = h;
        itemId = id;
        return true;
      }

      docCookie = 0;
      hierarchy = null;
      itemId = 0;
      return false;
    }

    public static bool SaveDocuments(IVsRunningDocumentTable rdt, __VSRDTSAVEOPTIONS options, IVsHierarchy hierarchy, uint itemId, uint docCookie) {
      int hr = rdt.SaveDocuments((uint)options, hierarchy, itemId, docCookie);
      // A cancelled save prompt is reported as false rather than thrown. Any other failure code
      // throws.
      if (hr == OLE_E_PROMPTSAVECANCELLED)
        return false;

      NativeMethods.ThrowOnFailure(hr);

      return true;
    }

    public static bool IsPendingInitialization(IVsRunningDocumentTable4 rdt4, uint docCookie) {
      uint documentFlags = rdt4.GetDocumentFlags(docCookie);
      // Tests one flag bit (0x40000) of the document's flags.
      return (documentFlags & RDTA_PendingInitialization) != 0;
    }

    private static bool GetDocumentHierarchyItemCore(IVsRunningDocumentTable rdt, string mkDocument, ref uint docCookie, ref IVsHierarchy hierarchy, ref uint itemId) {
      IVsRunningDocumentTable4 rdt4 = rdt as IVsRunningDocumentTable4;
      if (rdt4 != null) {
        if (!rdt4.IsMonikerValid(mkDocument))
          return false;

        docCookie = rdt4.GetDocumentCookie(mkDocument);

        // The flag is read before GetDocumentData runs, so that a failure can be told apart
        // afterwards. If the document was pending initialization and its cookie has since become
        // invalid, the lookup reports not found instead of rethrowing.
        bool pendingInitializationExpected = IsPendingInitialization(rdt4, docCookie);

        try {
          object ignoredDocData = rdt4.GetDocumentData(docCookie);
          rdt4.GetDocumentHierarchyItem(docCookie, out hierarchy, out itemId);
        } catch {
          if (pendingInitializationExpected && !rdt4.IsCookieValid(docCookie))
            return false;

          throw;
        }

        return true;
      } else {
        IntPtr ignoredDocData = IntPtr.Zero;
        // With RDT_NoLock the document is found without taking a lock, so no unlock is needed
        // later.
        int result = rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, mkDocument, out hierarchy, out itemId, out ignoredDocData, out docCookie);
        NativeMethods.ThrowOnFailure(result);
        // Any result other than S_OK that passes the failure check above means not found.
        if (result != VSConstants.S_OK)
          return false;

        // Releases the document-data reference the lookup handed back, which is otherwise unused.
        Marshal.Release(ignoredDocData);

        return true;
      }
    }
  }
}

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.VisualStudio;

namespace Microsoft.VisualStudio.Shell.Interop
{
    [ComImport]
    [Guid("86A4DA78-D580-4AE4-A1BE-F805BC663E04")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsRunningDocumentTable4
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: ComAliasName("OLE.ULONG")]
        uint GetRelatedSaveTreeItems([In][ComAliasName("VsShell.VSCOOKIE")] uint cookie, [In][ComAliasName("VsShell.VSRDTSAVEOPTIONS")] uint grfSave, [In][ComAliasName("OLE.ULONG")] uint celt, [Out][MarshalAs(UnmanagedType.LPArray)][ComAliasName("VsShell.VSSAVETREEITEM")] VSSAVETREEITEM[] rgSaveTreeItems);

        //
        // Summary:
        //     To fire an event to inform interested parties, such as project systems, that
        //     a document has been changed.
        //
        [MethodImpl(MethodImplOptions.InternalCall)]
        void NotifyDocumentChangedEx([In][ComAliasName("VsShell.VSCOOKIE")] uint cookie, [In][ComAliasName("VsShell.VSRDTATTRIB2")] uint attributes);

        //
        // Summary:
        //     Returns whether a given document is dirty, by providing the cookie to query.
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool IsDocumentDirty([In][ComAliasName("VsShell.VSCOOKIE")] uint cookie);

        //
        // Summary:
        //     Tells clients whether a document is marked read-only.
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool IsDocumentReadOnly([In][ComAliasName("VsShell.VSCOOKIE")] uint cookie);

        //
        // Summary:
        //     To force a dirty state to get reevaluated, by providing the cookie to query.
        [MethodImpl(MethodImplOptions.InternalCall)]
        void UpdateDirtyState([In][ComAliasName("VsShell.VSCOOKIE")] uint cookie);

        //
        // Summary:
        //     This method forces a re-query for the readonly attribute on a cookie whose
        //     buffer is open.
        [MethodImpl(MethodImplOptions.InternalCall)]
        void UpdateReadOnlyState([In][ComAliasName("VsShell.VSCOOKIE")] uint cookie);

        //
        // Summary:
        //     Returns whether a given moniker is valid.
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool IsMonikerValid([In][MarshalAs(UnmanagedType.LPWStr)][ComAliasName("OLE.LPCOLESTR")] string moniker);

        //
        // Summary:
        //     Returns whether a given cookie is valid.
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool IsCookieValid([In][ComAliasName("VsShell.VSCOOKIE")] uint cookie);

        //
        // Summary:
        //     Returns the cookie given a moniker. The cookie is zero if the moniker is not
        //     valid.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: ComAliasName("VsShell.VSCOOKIE")]
        uint GetDocumentCookie([In][MarshalAs(UnmanagedType.LPWStr)][ComAliasName("OLE.LPCOLESTR")] string moniker);

        //
        // Summary:
        //     Returns the flags associated with a cookie.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: ComAliasName("VsShell.VSRDTFLAGS")]
        uint GetDocumentFlags([In][ComAliasName("VsShell.VSCOOKIE")] uint cookie);

        //
        // Summary:
        //     This method returns the number of read locks done on a document identified by
        //     cookie. This does not include the number of attached views to the same buffer.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: ComAliasName("OLE.DWORD")]
        uint GetDocumentReadLockCount([In][ComAliasName("VsShell.VSCOOKIE")] uint cookie);

        //
        // Summary:
        //     This method returns the number of edit locks done on a document identified by
        //     cookie. This does not include the number of attached views to the same buffer.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: ComAliasName("OLE.DWORD")]
        uint GetDocumentEditLockCount([In][ComAliasName("VsShell.VSCOOKIE")] uint cookie);

        //
        // Summary:
        //     Given a cookie, returns its moniker. Returns a BSTR to avoid mixing runtime
        //     library objects from VSPackages.
        //
        // Remarks:
        //     Please note that the cookie for a designer based document may not be valid instantly
        //     after the document is opened. The document may take sometime to complete its
        //     initialization, in this case the GetDocumentMoniker() call will receive 'Invalid
        //     Cookie' error.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDocumentMoniker([In][ComAliasName("VsShell.VSCOOKIE")] uint cookie);

        //
        // Summary:
        //     Given a cookie, returns its associated hierarchy and item identifier.
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetDocumentHierarchyItem([In][ComAliasName("VsShell.VSCOOKIE")] uint cookie, [MarshalAs(UnmanagedType.Interface)] out IVsHierarchy hierarchy, [ComAliasName("VsShell.VSITEMID")] out uint itemID);

        //
        // Summary:
        //     Returns the document's data (doc data) object.
        //
        // Remarks:
        //     Please note that the cookie for a designer based document may not be valid instantly
        //     after the document is opened. The document may take sometime to complete its
        //     initialization, in this case the GetDocumentData() call will receive 'Invalid
        //     Cookie' error.
        //
        //     IVsRunningDocumentTable4.GetDocumentData is roughly equivalent to IVsRunningDocumentTable.GetDocumentInfo,
        //     except that the returned object is marshaled as IUnknown.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetDocumentData([In][ComAliasName("VsShell.VSCOOKIE")] uint cookie);

        //Returns the Guid of the project that owns the specified RDT cookie
        [MethodImpl(MethodImplOptions.InternalCall)]
        Guid GetDocumentProjectGuid([In][ComAliasName("VsShell.VSCOOKIE")] uint cookie);
    }
}

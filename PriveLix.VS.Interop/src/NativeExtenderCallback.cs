/*
 * Declares the callback surface between native code and managed code: an unsafe interface whose
 * methods take raw COM interface pointers, and delegates that carry much of the same data in
 * managed forms such as IntPtr, Guid, object and string arrays. Where the interface passes a
 * _GUID* or tagVARIANT, the matching delegate takes a Guid or an object instead. Several interface
 * methods also receive output pointers (effect, cancel, verdict and skip flags) that the delegates
 * lack or expose differently.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using PriveLix.VS.Interface;
using PriveLix.Utils;


namespace PriveLix.VS.Interop
{
    public delegate void VsHierarchyDeleteItemEventHandler(IntPtr handler, uint deleteOp, uint itemId, bool isBegin);

    public delegate void VsProjectAddItemEventHandler(IntPtr project, uint addOp, bool isBegin);

    public delegate int QueryLockStatusEventHandler(string path);

    public delegate int QueryVirtualStatusEventHandler(string path, string[] childs);

    public delegate int QueryLockIconHandleEventHandler(int lockStatus);

    /// <summary>
    /// The value arrives as an object here, where OnSetProperty receives a tagVARIANT.
    /// </summary>
    public delegate void SetPropertyHandler(IntPtr hierarchy, uint itemid, int propid, object var, bool isBegin);

    /// <summary>
    /// The command group arrives as a Guid by value, where OnExecCommand receives a _GUID pointer.
    /// </summary>
    public delegate void ExecCommandHandler(IntPtr hierarchy, uint itemid, Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, bool isBegin);

    /// <summary>
    /// pfCanceled is a bool passed by value, so a handler can read it but cannot write back the way
    /// OnSaveItem can through its int pointer.
    /// </summary>
    public delegate void SaveItemHandler(IntPtr hierarchy, uint dwSave, string silentSaveAsName, uint itemid, bool pfCanceled, bool isBegin);

    public delegate void ProjectAddedEventHandler(IntPtr project);

    public delegate void VsCutCopyEventHandler(IntPtr dataObject);

    public delegate void VsPasteEventHandler(IntPtr dataObject, uint dwEffects);

    public delegate void ExecHandler(IntPtr target, Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, bool isBegin);

    public delegate void VsShellSetPropertyHandler(int propid, object var, bool isBegin);

    public delegate void DropEventHandler(IntPtr target, IntPtr dataObject, uint grfKeyState, uint itemId, bool isBegin);

    public delegate void BeforeDropEventHandler(IntPtr source, IntPtr dataObject, uint dwEffect);

    public delegate void DropNotifyEventHandler(IntPtr source, int fDropped, uint dwEffects, bool isBegin);

    public unsafe delegate void CreateProjectEventHandler(string fileName, string location, string name, uint flags);

    /// <summary>
    /// The results object takes the place of the pfEditVerdict and prgfMoreInfo pointers of
    /// OnQueryEditFiles, and the out bool matches its skipOriginal pointer.
    /// </summary>
    public delegate int QueryEditFilesHandler(int rgfQueryEdit, string[] documents, QueryEditFilesResultArgs results, out bool skipOriginal);

    /// <summary>
    /// Members take raw interface pointers, so implementers must compile with unsafe code enabled.
    /// </summary>
    public unsafe interface NativeExtenderCallback
    {
        /// <summary>
        /// MarshalAs U1 marshals each isBegin flag as a single byte rather than the four-byte
        /// default for bool.
        /// </summary>
        void OnVsHierarchyDeleteItem(VSIP.IVsHierarchyDeleteHandler* handler, uint dwDelItemOp, uint itemid, [MarshalAs(UnmanagedType.U1)] bool isBegin);

        void OnVsProjectAddItem(VSIP.IVsProject* pProject, int dwAddItemOperation, [MarshalAs(UnmanagedType.U1)] bool isBegin);

        /// <summary>
        /// Unlike QueryLockStatusEventHandler, the path queries here also receive a project
        /// pointer.
        /// </summary>
        int GetPathStatus(string path, IntPtr project);

        int GetVirtualStatus(string path, string[] childs, IntPtr project);

        int GetLockStatus(string path);

        int GetWCStatus();

        int GetLockIconHandle(int lockStatus);

        /// <summary>
        /// pdwEffect is a pointer the implementer can read or write, and DropEventHandler has no
        /// matching parameter.
        /// </summary>
        void OnDrop(VSIP.IVsHierarchyDropDataTarget* target, IDataObject* pDataObject, uint grfKeyState, uint itemid, uint* pdwEffect, [MarshalAs(UnmanagedType.U1)] bool isBegin);

        void OnBeforeDrop(VSIP.IVsHierarchyDropDataSource2* source, IDataObject* pDataObject, uint dwEffect, int* pfCancelDrop);

        void OnDropNotify(VSIP.IVsHierarchyDropDataSource* source, int fDropped, uint dwEffects, [MarshalAs(UnmanagedType.U1)] bool isBegin);

        void OnSetProperty(VSIP.IVsHierarchy* hierarchy, uint itemid, int propid, tagVARIANT var, [MarshalAs(UnmanagedType.U1)] bool isBegin);

        void OnExecCommand(VSIP.IVsUIHierarchy* hierarchy, uint itemid, _GUID* pguidCmdGroup, uint nCmdID, uint nCmdexecopt, [MarshalAs(UnmanagedType.U1)] bool isBegin);

        void OnExec(VSIP.IOleCommandTarget* target, _GUID* pguidCmdGroup, uint nCmdID, uint nCmdexecopt, [MarshalAs(UnmanagedType.U1)] bool isBegin);

        void OnSaveItem(VSIP.IVsPersistHierarchyItem* pHierarchy, int dwSave, string silentSaveAsName, uint itemid, int* pfCanceled, [MarshalAs(UnmanagedType.U1)] bool isBegin);

        void OnCut(IDataObject* pDataObject);

        void OnCopy(IDataObject* pDataObject);

        void OnPaste(IDataObject* pDataObject, uint dwEffects);

        void OnVsShellSetProperty(int propid, tagVARIANT var, [MarshalAs(UnmanagedType.U1)] bool isBegin);

        void OnCreateProject(string fileName, string location, string name, uint grfCreateFlags);

        /// <summary>
        /// rgfQueryEdit is unsigned here but an int in QueryEditFilesHandler.
        /// </summary>
        int OnQueryEditFiles(uint rgfQueryEdit, string[] rgpszMkDocuments, uint* pfEditVerdict, uint* prgfMoreInfo, bool* skipOriginal);

        void OnError(int hr);
    }
}

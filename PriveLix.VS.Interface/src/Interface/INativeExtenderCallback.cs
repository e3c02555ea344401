using System;
using System.Runtime.InteropServices;

namespace PriveLix.VS.Interface
{
    [Guid("0BFF7559-FE3F-4427-A67D-8EF55EDFF6E4")]
    [ComVisible(true)]
    [InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
    public interface INativeExtenderCallback
    {

        /// <summary>
        /// CNodeProperties::DeleteItem---=> IVsHierarchyEvents::OnItemDeleted => ItemDeleteHandler::OnDelete
        /// </summary>
        /// <param name="handler">IUnknown</param>
        /// <param name="deleteOp">construction of DELETEITEMOPERATION</param>
        /// <param name="itemId">LHS itemid</param>
        /// <param name="isBegin">true -> before delete; false -> after delete</param>
        void OnVsHierarchyDeleteItem( [In] IntPtr handler, [In] uint deleteOp, [In] uint itemId, [In] [MarshalAs( UnmanagedType.Bool )] bool isBegin );
        
        /// <summary>
        /// (DataProject as IVsProject3)::AddItem => IVsTrackProjectrDoucmentsEvents2::OnAfterAddFileToProject => CommonProject::OnQueryRenameItems
        /// </summary>
        /// <param name="project">IVsProject3 of DataProject which is nested inside CommonProject</param>
        /// <param name="addOp">construction of VSADDITEMOPERATION</param>
        /// <param name="isBegin">true -> before add; false -> after add</param>
        void OnVsProjectAddItem( [In] IntPtr project, [In] uint addOp, [In] [MarshalAs( UnmanagedType.Bool )] bool isBegin );

        void GetPathStatus( [In] [MarshalAs( UnmanagedType.LPWStr )] string path, out int status );
        void GetVirtualStatus( [In] IntPtr project, [In] [MarshalAs( UnmanagedType.LPWStr )] string path, [In] int cChilds, [In] [MarshalAs( UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 2 )] string[] rgpszChilds, out int status );
        void GetWCStatus( out int status );

        /// <summary>
        /// SolutionListeners::OnDrop => ProjectListeners::OnDrop
        /// </summary>
        /// <param name="target">IVsHierarchy</param>
        /// <param name="dataObject"></param>
        /// <param name="grfKeyState"></param>
        /// <param name="itemId">hover of target</param>
        /// <param name="isBegin">true -> before drop; false -> after drop</param>
        void OnDrop( [In] IntPtr target, [In] IntPtr dataObject, [In] uint grfKeyState, [In] uint itemId, [In] [MarshalAs( UnmanagedType.Bool )] bool isBegin );

        /// <summary>
        /// ProjectBase::OnBeforeDropNotify => ProjectBase::OnBeforeDropNotify => SolutionNode::OnBeforeDropNotify || ProjectNode::OnBeforeDropNotify
        /// </summary>
        /// <param name="source">IVsHierarchy</param>
        /// <param name="dataObject"></param>
        /// <param name="dwEffect"></param>
        void OnBeforeDrop( [In] IntPtr source, [In] IntPtr dataObject, [In] uint dwEffect );

        /// <summary>
        /// ProjectBase::OnDropNotify => ProjectBase::OnDropNotify => SolutionNode::OnDropNotify || ProjectNode::OnDropNotify
        /// </summary>
        /// <param name="source">IVsHierarchy</param>
        /// <param name="fDropped"></param>
        /// <param name="dwEffects"></param>
        /// <param name="isBegin">true -> before drop notify; false -> after drop notify</param>
        void OnDropNotify( [In] IntPtr source, [In] [MarshalAs( UnmanagedType.Bool )] bool fDropped, [In] uint dwEffects, [In] [MarshalAs( UnmanagedType.Bool )] bool isBegin );

        /// <summary>
        /// OnSetProperty => ItemPropertyHandler::OnSetProperty
        /// </summary>
        /// <param name="hierarchy">IVsUIHierarchy</param>
        /// <param name="itemid"></param>
        /// <param name="propid"></param>
        /// <param name="isBegin">true -> before set property; false -> after set property</param>
        void OnSetProperty( [In] IntPtr hierarchy, [In] uint itemid, [In] int propid, [In] [MarshalAs( UnmanagedType.Bool )] bool isBegin );

        /// <summary>
        /// OnExecCommand => ExecHandler::OnExec
        /// </summary>
        /// <param name="hierarchy">IVsUIHierarchy</param>
        /// <param name="itemid"></param>
        /// <param name="pguidCmdGroup"></param>
        /// <param name="nCmdID"></param>
        /// <param name="nCmdexecopt"></param>
        /// <param name="isBegin">true -> before exec command; false -> after exec command</param>
        void OnExecCommand( [In] IntPtr hierarchy, [In] uint itemid, [In] [MarshalAs( UnmanagedType.LPStruct )] Guid pguidCmdGroup, [In] uint nCmdID, [In] uint nCmdexecopt, [In] [MarshalAs( UnmanagedType.Bool )] bool isBegin );
        void OnExec( [In] IntPtr target, [In] [MarshalAs( UnmanagedType.LPStruct )] Guid pguidCmdGroup, [In] uint nCmdID, [In] uint nCmdexecopt, [In] [MarshalAs( UnmanagedType.Bool )] bool isBegin );

        /// <summary>
        /// OnSaveItem => ProjectSaveHandler::OnSave
        /// </summary>
        /// <param name="hierarchy">IVsHierarchy</param>
        /// <param name="dwSave"></param>
        /// <param name="silentSaveAsName"></param>
        /// <param name="itemid"></param>
        /// <param name="pfCanceled"></param>
        /// <param name="isBegin">true -> before save; false -> after save</param>
        void OnSaveItem( [In] IntPtr hierarchy, [In] uint dwSave, [In] [MarshalAs( UnmanagedType.LPWStr )] string silentSaveAsName, [In] uint itemid, [In] [MarshalAs( UnmanagedType.Bool )] bool pfCanceled, [In] [MarshalAs( UnmanagedType.Bool )] bool isBegin );


        /// <summary>
        /// CutCopyPasteListener::OnCut => CutCopyPasteListener::OnCut
        /// </summary>
        /// <param name="dataObject">IVsHierarchy</param>
        void OnCut( [In] IntPtr dataObject );
        void OnCopy( [In] IntPtr dataObject );

        /// <summary>
        /// CutCopyPasteListener::OnPaste => CutCopyPasteListener::OnPaste => CutCopyPasteListener::OnPaste
        /// </summary>
        /// <param name="dataObject">IVsHierarchy</param>
        /// <param name="dwEffects"></param>
        void OnPaste( [In] IntPtr dataObject, [In] uint dwEffects );

        void OnCreateProject( [In] [MarshalAs( UnmanagedType.LPWStr )] string fileName, [In] [MarshalAs( UnmanagedType.LPWStr )] string location, [In] [MarshalAs( UnmanagedType.LPWStr )] string name, [In] uint flags );
        void OnQueryEditFiles(
            [In]                                        int rgfQueryEdit,
            [In]                                        int cFiles,
            [In][MarshalAs(UnmanagedType.LPArray,
                ArraySubType = UnmanagedType.LPWStr,
                SizeParamIndex = 1)]                    string[] rgpszMkDocuments,
                                                        out int pfEditVerdict,
                                                        out int prgfMoreInfo,
            [MarshalAs(UnmanagedType.Bool)]             out bool skipOriginal
            );

        void OnProjectAttachError( [In] int hr );
    }
}

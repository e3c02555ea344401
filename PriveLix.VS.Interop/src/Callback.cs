using System;
using System.Runtime.InteropServices;

namespace PriveLix.VS.Interop
{
    /// <summary>
    /// .NET vesion of callback interface to ProjectInterceptor
    /// </summary>
    public interface ProjectInterceptorCallback
    {
        /// <summary>
        /// Delete an item (kinda surrogate to IVsProject::RemoveItem() if delFromStorage = false and IVsProject3::DeleteItem() if delFromStorage = true)
        /// </summary>
        /// <param name="path">The full path of the item in file system</param>
        /// <param name="delFromStorage">We want to delete item from storage too? (true) or just from project  only (false)?</param>
        [return: MarshalAs(UnmanagedType.U1)]
        bool DeleteItemWithSvn(string path,[MarshalAs(UnmanagedType.U1)] bool delFromStorage);

        /// <summary>
        /// Notify the manager that deletion event occurred
        /// </summary>
        /// <param name="start">true if deletion actually started (false in case IVsTrackProjectDocumentsEvents2::OnQueryDelete() provides fResult == TRUE in VSQUERYDELETERESULT)</param>
        /// <param name="delFromStorage">Is the file (s) deleted from disk? (true in case item has been deleted from project and disk by IVsProject3::DeleteItem())</param>
        void OnNotifyDeletion([MarshalAs(UnmanagedType.U1)] bool start,[MarshalAs(UnmanagedType.U1)] bool delFromStorage);

        /// <summary>
        /// Get the path status that is not specified by VS (see VsStateIcon)
        /// </summary>
        /// <param name="path">Item's full path </param>
        /// <param name="project">Project that sent the request</param>
        /// <returns>-1 if path status hasn't been overriden, other value is treated as VsStateIcon</returns>
        int GetPathStatus(string path, IntPtr project);

    }
    /// <summary>
    /// .NET version of interface to callback response object ProjectFactoryInterceptor
    /// </summary>
    public interface ProjectFactoryInterceptorCallback
    {
        /// <summary>
        /// Notify manager that Project ProjectFactoryInterceptor created was added to the solution
        /// </summary>
        /// <param name="project">IntPtr of IVsHierarchy*</param>
        /// <param name="isExisted">true if project was opened in solution already and new instance of managed project is created</param>
        void OnProjectAdded(IntPtr project, [MarshalAs(UnmanagedType.U1)] bool isExisted);


        /// <summary>
        /// Notify manager that Project ProjectFactoryInterceptor created was initialized for its owner
        /// </summary>
        /// <param name="project">IntPtr of IVsHierarchy*</param>
        /// <param name="isExisted">true if project was opened in solution already and new instance of managed project is created</param>
        void OnInitializedForOwner(IntPtr project, [MarshalAs(UnmanagedType.U1)] bool isExisted);

    }

    /// <summary>
    /// .NET version of interface to SolutionInterceptor callback response object
    /// </summary>

    public interface SolutionInterceptorCallback
    {
        /// <summary>
        /// Gets the overriden working copy status 
        /// </summary>
        /// <returns>-1 if path status hasn't been overriden</returns>
        int GetWCStatus();

    }

    /// <summary>
    /// ProjectInterceptor's OnDeleteFile event handler
    /// </summary>
    public delegate bool DeleteItemEventHandler(string path,bool delFromStorage);

    /// <summary>
    /// ProjectInterceptor's OnNotifyDeletion event handler
    /// </summary>
    public delegate void NotifyDeletionEventHandler(bool start,bool delFromStorage);

    /// <summary>
    ///  ProjectInterceptor's OnGetItemStatus
    /// </summary>
    /// <param name="path">Item's full path in file system </param>
    /// <returns>-1 if path status hasn't been overriden by client, other value is treated as VsStateIcon</returns>
    public delegate int QueryPathStatusEventHandler(string path);

    /// <summary>
    /// SolutionInterceptor's OnGetWCStatus event handler
    /// Provides overriden working copy status
    /// </summary>
    ///<returns>-1 if status hasn't been overriden</returns>
    public delegate int QueryWCStatusEventHandler();


}

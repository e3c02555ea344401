using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;

namespace Microsoft.VisualStudio.Shell.Interop
{
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("D2FB5B25-EAF0-4BE9-8E9B-F2C662AB9826")]
    public interface IVsSolution4
    {
        // =========================================================================
        //              IVsSolution4-specific Methods
        // =========================================================================

        /// Write the settings to .suo file even the solution options are not dirty.
        /// 0 indicates success and a non-zero value indicates failure.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [PreserveSig]
        int WriteUserOptsFile();

        #region Background load API

        /// If background project load is enabled this function returns S_OK and true as result parameter.
        /// If background project load is not enabled this function returns S_OK and false as result parameter.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [PreserveSig]
        int IsBackgroundSolutionLoadEnabled(out bool pfIsEnabled);

        /// Ensures that all projects in the solution loads
        /// with the respect to background load.
        ///
        /// [in]cProjects - count of projects in the guidProjects array
        /// [in]guidProjects - Array of the project guids that have the corresponding
        ///        projects to load.
        /// [in]grfFlags - contains VSBSLFLAGS - behaviour flags.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [PreserveSig]
        int EnsureProjectsAreLoaded([In]
        [ComAliasName("OLE.DWORD")]
        uint cProjects, [In]
        [MarshalAs(UnmanagedType.LPArray)]
        Guid[] guidProjects, [In]
        [ComAliasName("Microsoft.VisualStudio.Shell.Interop.VSBSLFLAGS")]
        uint grfFlags);

        /// Synchronously loads project if project is not loaded,
        /// loads project with priority if project is marked as background load pending.
        /// Does nothing if project is already loaded.
        /// [in]guidProject - project guid that is needs to be loaded.
        /// [in]grfFlags - contains VSBSLFLAGS - behaviour flags.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [PreserveSig]
        int EnsureProjectIsLoaded([In]
        [ComAliasName("OLE.REFGUID")]
        ref Guid guidProject, [In]
        [ComAliasName("Microsoft.VisualStudio.Shell.Interop.VSBSLFLAGS")]
        uint grfFlags);

        /// Ensures that the solution is loaded.
        /// [in] __VSBSLFLAGS flags - contains VSBSLFLAGS - behaviour flags.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [PreserveSig]
        int EnsureSolutionIsLoaded([In]
        [ComAliasName("Microsoft.VisualStudio.Shell.Interop.VSBSLFLAGS")]
        __VSBSLFLAGS grfFlags);

        #endregion

        #region Project Reloading
        /// Reload a project that failed to load into Solution Explorer.
        [MethodImpl(MethodImplOptions.InternalCall)]
        [PreserveSig]
        int ReloadProject([In]
        [ComAliasName("OLE.REFGUID")]
        ref Guid guidProjectID);
        #endregion

        #region Project Unloading
        /// UnloadProject -- Unload a project that is not yet closed
        [MethodImpl(MethodImplOptions.InternalCall)]
        [PreserveSig]
        int UnloadProject([In]
        [ComAliasName("OLE.REFGUID")]
        ref Guid guidProjectID, [In]
        [ComAliasName("Microsoft.VisualStudio.Shell.Interop.VSProjectUnloadStatus")]
        uint dwUnloadStatus);
        #endregion
    }
}

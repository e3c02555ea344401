/*
 * Acts as the Visual Studio package. Initialize builds the Services wrapper and, unless the shell
 * runs in command-line mode, also builds the interop assembly, the two property stores, the main
 * menu controller, the output window and the VisualStudio facade that most handlers delegate to.
 * When the shell starts in zombie state, hooking the main menu, loading solution user options and
 * creating the coordinator are postponed until OnShellPropertyChange sees the zombie property turn
 * false; otherwise they run at once. Commands in the package command set go to the facade.
 * Solution properties and per-user options are read and written through SolutionPropertyStorage
 * and UserPropertyStorage under one shared key.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using PriveLix.VS.Interop;

namespace PriveLix.VS
{
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [Guid(Guids.Package_str)]
    public class VSPackage :
        Package,
        IVsPackage,
        IOleCommandTarget,
        IVsInstalledProduct,
        IVsPersistSolutionProps,
        IVsPersistSolutionOpts,
        IVsShellPropertyEvents
    {
        /// <summary>
        /// Every field below except services stays null when Initialize returns early in
        /// command-line mode.
        /// </summary>
        private Services services;
        private InteropAssembly interopAssembly;
        private IVisualStudioExtender visualStudioExtender;
        private VisualStudio visualStudio;
        private SolutionPropertyStorage solutionPropertyStorage;
        private UserPropertyStorage userPropertyStorage;
        private MainMenuController mainMenuController;
        private OutputWindow outputWindow;
        /// <summary>
        /// Stays null if its constructor threw; in that case InitializeCoordinator logs the failure
        /// instead of rethrowing.
        /// </summary>
        private PriveLix.Core.Coordinator coordinator;
        /// <summary>
        /// Non-null only while waiting for the shell to leave zombie state. Clearing it also makes
        /// the deferred setup in OnShellPropertyChange run at most once.
        /// </summary>
        private IDisposable shellServiceSubscription;

        /// <summary>
        /// One key serves the user-options stream, the solution-properties section and the
        /// OfficialName reported to the shell.
        /// </summary>
        private const string solutionPersistanceKey = "PriveLix";

        protected override void Initialize()
        {
            base.Initialize();

            // Failures while building the core objects are reported and rethrown, so the package
            // load fails. Failures in the menu, options and coordinator steps are caught inside
            // their own helpers and only logged.
            try
            {
                this.services = new Services(this);

                if (VsShellHelpers.IsCommandLineMode(services.Shell))
                    return;

                this.interopAssembly = InteropAssemblyLoader.GetInteropAssembly();
                this.visualStudioExtender = interopAssembly.GetVisualStudioExtender();
                this.solutionPropertyStorage = new SolutionPropertyStorage();
                this.userPropertyStorage = new UserPropertyStorage();
                this.mainMenuController = new MainMenuController(services);

                this.outputWindow = new OutputWindow(services.UIShell, services.OutputWindow);
                this.visualStudio = new VisualStudio(services, solutionPropertyStorage, userPropertyStorage, new Capabilities(VisualStudioVer.VS2015));

                // In zombie state the main window is hidden until a project is chosen, so the
                // remaining setup waits for the property change callback.
                if (VsShellHelpers.IsZombieMode(services.Shell))
                {
                    shellServiceSubscription = services.Shell.SubscribeShellPropertyChanges(this);
                }
                else
                {
                    var logger = new Core.ShowMessageLogger(outputWindow);
                    AttachToMainMenu(logger);
                    InitializeSolutionUserOptions();
                    InitializeCoordinator(outputWindow, logger);
                }
            }
            catch (System.Exception e)
            {
                Log.ReportException(e);
                throw;
            }
        }

        public int OnShellPropertyChange(int propid, object var)
        {
            // In Zombie state, main window is not visible until user chooses project
            if (propid == (int)__VSSPROPID.VSSPROPID_Zombie && !(bool)var)
            {
                // The subscription doubles as a one-shot flag: it is disposed and cleared before
                // the setup runs, so later zombie notifications do nothing.
                if (shellServiceSubscription != null)
                {
                    shellServiceSubscription.Dispose();
                    shellServiceSubscription = null;
                    // Unlike in Initialize, errors here are reported and swallowed, so the
                    // callback still returns S_OK.
                    try
                    {
                        var outputWindow = this.outputWindow;
                        var logger = new Core.ShowMessageLogger(outputWindow);
                        AttachToMainMenu(logger);
                        InitializeSolutionUserOptions();
                        InitializeCoordinator(outputWindow, logger);
                    }
                    catch (System.Exception e)
                    {
                        Log.ReportException(e);
                    }
                }
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// A coordinator failure leaves the coordinator null without stopping the package. The
        /// message written to the output window points to the log file for details.
        /// </summary>
        private void InitializeCoordinator(IOutputWindow outputWindow, Core.IShowMessageLogger logger)
        {
            try
            {
                coordinator = new PriveLix.Core.Coordinator(visualStudio, outputWindow);
            }
            catch (System.Exception e)
            {
                Log.ReportException(e);
                logger.LogOutput($"PriveLix initialization has failed. All PriveLix features are disabled. More error details are available in:\n{Log.LogFileName}\n");
            }
        }

        private void AttachToMainMenu(Core.ILogger logger)
        {
            try
            {
                mainMenuController.Attach();
            }
            catch (System.Exception e)
            {
                Log.ReportException(e);
                logger.LogOutput($"Unable to initialize PriveLix main menu. More error details are available in:\n{Log.LogFileName}\n");
            }
        }

        /// <summary>
        /// LoadPackageUserOpts makes the shell call back ReadUserOptions for streams saved under
        /// the key, so userPropertyStorage must already exist. A missing persistence service skips
        /// the load entirely.
        /// </summary>
        private void InitializeSolutionUserOptions()
        {
            var solutionPersistence = services.SolutionPersistence;
            if (solutionPersistence != null)
            {
                try
                {
                    var lastError = solutionPersistence.LoadPackageUserOpts(this, solutionPersistanceKey);

                    // Three specific failure codes are tolerated and not thrown. Any other failing
                    // HRESULT throws, is caught below, and is written to both the activity log and
                    // the package log, so a failed options load never stops setup.
                    if (lastError != unchecked((int)0x8000FFFF) && lastError != unchecked((int)0x80004004) && lastError != unchecked((int)0x80030002))
                        ErrorHandler.ThrowOnFailure(lastError);
                }
                catch (System.Exception e)
                {
                    Microsoft.VisualStudio.Shell.ActivityLog.TryLogError(GetType().FullName, "Exception occurred while loading solution options: " + e);
                    Log.ReportException(e);
                }
            }
        }

        protected override int CreateToolWindow(ref Guid guidPersistanceSlot, int id)
        {
            // Tool windows are recreated from their persistence slot GUID alone; the instance id
            // is not passed on.
            return visualStudio.CreateToolFromPersistanceSlot(guidPersistanceSlot);
        }

        protected override void Dispose(bool disposing)
        {
            // The zombie subscription is dropped first, then the coordinator, before the
            // VisualStudio facade it was built from. The two property stores are only released,
            // not disposed.
            if (disposing)
            {
                if (shellServiceSubscription != null)
                {
                    shellServiceSubscription.Dispose();
                    shellServiceSubscription = null;
                }

                if (coordinator != null)
                {
                    coordinator.Dispose();
                    coordinator = null;
                }

                if (visualStudio != null)
                {
                    visualStudio.Dispose();
                    visualStudio = null;
                }

                if (solutionPropertyStorage != null)
                {
                    solutionPropertyStorage = null;
                }

                if (userPropertyStorage != null)
                {
                    userPropertyStorage = null;
                }
            }

            base.Dispose(disposing);
        }

        // IVsPackage

        int IVsPackage.GetPropertyPage(ref Guid guidPage, VSPROPSHEETPAGE[] ppage)
        {
            // Zombied is the base Package state; no options page is handed out while it is set.
            if (Zombied)
                return VSConstants.E_UNEXPECTED;

            // VSPROPSHEETPAGE is a struct, so the first element is copied, filled and written
            // back; without the assignment below, the caller would see no change. Every field is
            // zeroed except the size and hwndDlg, which is the window handle from GetOptionsPage.
            var propertyPage = ppage[0];
            propertyPage.dwSize = (uint)Marshal.SizeOf<VSPROPSHEETPAGE>();
            propertyPage.dwFlags = 0;
            propertyPage.HINSTANCE = default(IntPtr);
            propertyPage.dwTemplateSize = 0;
            propertyPage.pTemplate = default(IntPtr);
            propertyPage.pfnDlgProc = default(IntPtr);
            propertyPage.lParam = default(IntPtr);
            propertyPage.pfnCallback = default(IntPtr);
            propertyPage.pcRefParent = default(IntPtr);
            propertyPage.dwReserved = 0;
            propertyPage.wTemplateId = 0;
            propertyPage.hwndDlg = visualStudio.GetOptionsPage(guidPage);

            ppage[0] = propertyPage;

            return VSConstants.S_OK;
        }

        protected override int QueryClose(out bool canClose)
        {
            // The package never vetoes shell shutdown.
            canClose = true;
            return VSConstants.S_OK;
        }

        // IOleCommandTarget

        int IOleCommandTarget.QueryStatus(ref Guid guidCmdGroup, uint cmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            // Only the first entry of prgCmds is examined, even if cmds reports more. Its flags
            // are cleared up front, so an unknown group leaves them zero.
            if (prgCmds == null)
                throw new ArgumentNullException(nameof(prgCmds));

            int commandId = (int)prgCmds[0].cmdID;
            prgCmds[0].cmdf = 0;

            if (guidCmdGroup != Guids.CommandSet_guid)
                return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;

            // Command text is filled only when the caller passes a text buffer and asks for the
            // command name.
            if (pCmdText != IntPtr.Zero)
            {
                var oleCmdTextPointer = Marshal.PtrToStructure<OLECMDTEXT>(pCmdText);
                if (oleCmdTextPointer.cmdtextf == (uint)OLECMDTEXTF.OLECMDTEXTF_NAME)
                {
                    var text = visualStudio.QueryCommandText(commandId);
                    VsShellUtilities.SetOleCmdText(pCmdText, text);
                }
            }

            var commandState = visualStudio.QueryStatus(commandId);
            // Unsupported commands report OLECMDERR_E_NOTSUPPORTED. Any other state is converted
            // to OLE flags by Utils.GetOleCommandFlags.
            if (commandState.status == CommandStatus.UnSupported)
                return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;

            prgCmds[0].cmdf = Utils.GetOleCommandFlags(commandState);

            return VSConstants.S_OK;
        }

        int IOleCommandTarget.Exec(ref Guid guidCmdGroup, uint cmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            int result = VSConstants.S_OK;

            // Any command in the package set returns S_OK regardless of what the facade does, and
            // the execution options are ignored.
            if (guidCmdGroup == Guids.CommandSet_guid)
                visualStudio.Exec((int)cmdID, pvaIn, pvaOut);
            else
                result = (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;

            return result;
        }

        // IVsInstalledProduct

        public int IdBmpSplash(out uint pIdBmp)
        {
            // No splash bitmap is provided.
            pIdBmp = 0;
            return VSConstants.E_NOTIMPL;
        }

        public int OfficialName(out string pbstrName)
        {
            pbstrName = solutionPersistanceKey;
            return VSConstants.S_OK;
        }

        public int ProductID(out string pbstrPID)
        {
            pbstrPID = "8.6.0";
            return VSConstants.S_OK;
        }

        public int ProductDetails(out string pbstrProductDetails)
        {
            pbstrProductDetails = "Integration with Subversion version control. For more information about PriveLix, see the PriveLix website at https://www.privelix.example\r\nCopyright © 2026 PriveLix Software Ltd. All rights reserved.";
            return VSConstants.S_OK;
        }

        public int IdIcoLogoForAboutbox(out uint pIdIco)
        {
            pIdIco = 400;
            return VSConstants.S_OK;
        }

        // IVsPersistSolutionOpts

        public int SaveUserOptions(IVsSolutionPersistence pPersistence)
        {
            // SavePackageUserOpts makes the shell call WriteUserOptions back with a stream for the
            // key. LoadUserOptions below triggers ReadUserOptions the same way.
            return pPersistence.SavePackageUserOpts(this, solutionPersistanceKey);
        }

        public int LoadUserOptions(IVsSolutionPersistence pPersistence, uint grfLoadOpts)
        {
            return pPersistence.LoadPackageUserOpts(this, solutionPersistanceKey);
        }

        /// <summary>
        /// The key is not checked: all user options go into the single stream as one block.
        /// </summary>
        public int WriteUserOptions(Microsoft.VisualStudio.OLE.Interop.IStream pOptionsStream, string pszKey)
        {
            // This is called when saving user options.
            userPropertyStorage.BulkSave(pOptionsStream);
            return VSConstants.S_OK;
        }

        public int ReadUserOptions(Microsoft.VisualStudio.OLE.Interop.IStream pOptionsStream, string pszKey)
        {
            // This is called when loading any custom user options.
            userPropertyStorage.BulkLoad(pOptionsStream);
            return VSConstants.S_OK;
        }

        // IVsPersistSolutionProps

        public int QuerySaveSolutionProps(IVsHierarchy pHierarchy, VSQUERYSAVESLNPROPS[] pqsspSave)
        {
            // Only the solution itself, with a null hierarchy, carries properties; project
            // hierarchies always report none. The solution reports dirty only when the store says
            // so.
            if (pHierarchy != null)
            {
                pqsspSave[0] = VSQUERYSAVESLNPROPS.QSP_HasNoProps;
            }
            else
            {
                if (solutionPropertyStorage.IsDirty)
                    pqsspSave[0] = VSQUERYSAVESLNPROPS.QSP_HasDirtyProps;
                else
                    pqsspSave[0] = VSQUERYSAVESLNPROPS.QSP_HasNoDirtyProps;
            }

            return VSConstants.S_OK;
        }

        public int SaveSolutionProps(IVsHierarchy pHierarchy, IVsSolutionPersistence pPersistence)
        {
            // A nonzero preload flag and a null hierarchy ask the shell to write one
            // solution-level section under the key, which it fills by calling WriteSolutionProps.
            return pPersistence.SavePackageSolutionProps(1, null, this, solutionPersistanceKey);
        }

        public int WriteSolutionProps(IVsHierarchy pHierarchy, string pszKey, IPropertyBag pPropBag)
        {
            // This is called when saving custom solution properties.
            solutionPropertyStorage.BulkSave(pPropBag);
            return VSConstants.S_OK;
        }

        public int ReadSolutionProps(IVsHierarchy pHierarchy, string pszProjectName, string pszProjectMk, string pszKey, int fPreLoad, IPropertyBag pPropBag)
        {
            // Sections from projects or under other keys are ignored, so the store loads only what
            // SaveSolutionProps wrote.
            if (pHierarchy == null && solutionPersistanceKey.CompareTo(pszKey) == 0)
            {
                solutionPropertyStorage.BulkLoad(pPropBag);
            }

            return VSConstants.S_OK;
        }

        // IVsPersistSolutionProps

        public int OnProjectLoadFailure(IVsHierarchy pStubHierarchy, string pszProjectName, string pszProjectMk, string pszKey)
        {
            // This method gets called when the hierarchy is open from a solution, but
            // is not loaded from the saved data, because the project was unloaded.

            return VSConstants.S_OK;
        }
    }
}

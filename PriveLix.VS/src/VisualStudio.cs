/*
 * Sits between Visual Studio and the rest of the extension: the constructor builds and registers
 * the helpers and services it needs, then subscribes to solution, selection and project-document
 * events and republishes them as managed events. It also answers callbacks from the native
 * hierarchy extender (add, delete, drag and drop, cut, copy, paste, save as, query edit) and its
 * status and glyph queries, turning PathStatus values into icon indexes. For the add, rename and
 * remove queries, listeners receive node arrays and the result of each node is written back into
 * the arrays the shell passed in. ConnectEvents and DisconnectEvents pair up through a flag and
 * the stored cookies, and Dispose tears down everything, including the extender attachment made
 * during construction. Most shell callbacks catch and log their own exceptions and return S_OK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.VSIP;
using Microsoft.VisualStudio.VSIP.Int;
using Microsoft.Win32;
using System.Drawing;
using PriveLix.Core;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using PriveLix.VS.Interop;
using PriveLix.VS.UI;
using Microsoft.VisualStudio.Shell;
using System.Windows.Forms;

using QueryPathStatusEventHandler = PriveLix.VS.Interface.QueryPathStatusEventHandler;
using QueryVirtualStatusEventHandler = PriveLix.VS.Interface.QueryVirtualStatusEventHandler;
using QueryWCStatusEventHandler = PriveLix.VS.Interface.QueryWCStatusEventHandler;
using CreateProjectEventHandler = PriveLix.VS.Interface.CreateProjectEventHandler;
using DropEventHandler = PriveLix.VS.Interface.DropEventHandler;
using BeforeDropEventHandler = PriveLix.VS.Interface.BeforeDropEventHandler;
using DropNotifyEventHandler = PriveLix.VS.Interface.DropNotifyEventHandler;
using SetPropertyHandler = PriveLix.VS.Interface.SetPropertyHandler;
using ExecCommandHandler = PriveLix.VS.Interface.ExecCommandHandler;
using QueryEditFilesHandler = PriveLix.VS.Interface.QueryEditFilesHandler;

namespace PriveLix.VS
{
    internal partial class VisualStudio : IVisualStudio, IVisualStudioStatusIcons, IVsTrackProjectDocumentsEvents2, IVsSolutionEvents, IVsSelectionEvents, INativeExtenderCallback, IDisposable, ISccStatusProvider
    {
        /// <summary>
        /// Two HRESULTs that the native extender's AdviseHierarchyEvents can return; the static
        /// AdviseHierarchyEvents below logs an error for each and ignores every other result.
        /// </summary>
        private const int E_HIERARCHY_NOT_INTERCEPTED = -2147220991;
        private const int E_OUT_OF_THUNKS = -2147220990;

        /// <summary>
        /// Cookies returned by the Advise calls in ConnectEvents and ConnectTrackProjectDocuments,
        /// kept so the matching Unadvise calls end the same subscriptions.
        /// </summary>
        private uint _trackProjectDocumentsCoookie;
        private uint _solutionEventsCookie;
        private uint _selectionEventsCookie;
        /// <summary>
        /// Makes ConnectEvents and DisconnectEvents return at once when the state already matches,
        /// so repeated calls neither advise twice nor unadvise stale cookies.
        /// </summary>
        private bool _connectedToEvents;
        private readonly Capabilities _vsCapabilities;
        private readonly StatusIconsManager _statusIconsManager;
        private readonly IStatusBarIconManager _statusBarIconManager;
        private readonly ISolutionExplorer _solutionExplorer;
        private readonly IUIContextManager _uiContextManager;
        private readonly MainWindow _mainWindow;
        private readonly AbstractUIHost _uiHost;
        private readonly Services _services;
        private readonly ISolutionPropertyBag _solutionPropertyBag;
        private readonly IUserPropertyBag _userPropertyBag;
        private readonly PendingChangesToolWindowControl _pendingChangesTool;
        private readonly AbstractTextManager _textManager;
        /// <summary>
        /// Shared by every OnQueryEditFiles call, which asks it to run RescanProjectsIdleCallback
        /// once on idle.
        /// </summary>
        private readonly AppIdleCallback _rescanProjectsIdleCallback;
        private readonly UnloadedProjectsTracker _unloadedProjectsTracker;

        /// <summary>
        /// Order matters here: extenders are attached and the SCC provider and workspace services
        /// are registered first, the UI host comes before the pending changes window that takes it,
        /// and the status icons manager needs the status bar icon manager and SCC provider made
        /// above it. ConnectEvents runs last, once every field it uses is set. Any failure is
        /// logged, shown in a message box and rethrown, so no partly built object is handed back.
        /// </summary>
        public VisualStudio(Services services, ISolutionPropertyBag solutionPropertyBag, IUserPropertyBag userPropertyBag, Capabilities vsCapabilities)
        {
            _services = services;
            _solutionPropertyBag = solutionPropertyBag;
            _userPropertyBag = userPropertyBag;
            _vsCapabilities = vsCapabilities;

            _rescanProjectsIdleCallback = new AppIdleCallback(RescanProjectsIdleCallback);
            UIFactory = new UIFactory(services);

            try
            {
                // Runs before ConnectEvents, which advises the solution hierarchy through the same
                // native extender.
                RegisterProjectExtenders();

                // Initialize SCC Provider
                SccProviderService sccProviderService = new SccProviderService(this);
                // The last argument true promotes the service to the parent container so it can be
                // found from beyond this one.
                services.ServiceContainer.AddService(typeof(SSccProviderService), sccProviderService, true);

                // Folder View's command handler (WorkspaceExplorerNodeExtender) looks this service up
                WorkspaceExplorer = new WorkspaceExplorer(this);
                services.ServiceContainer.AddService(typeof(SWorkspaceExplorerService), WorkspaceExplorer, true);

                // The marker type provider is registered only on shells without MEF-based quick
                // diff; Dispose removes it under the same test.
                if (!vsCapabilities.HasMefBasedQuickDiff)
                {
                    // Register marker glyphs
                    TextMarkerTypeProvider markerTypeProvider = new TextMarkerTypeProvider(services.FontAndColorStorage);
                    services.ServiceContainer.AddService(typeof(TextMarkerTypeProvider), markerTypeProvider, true);
                }

                _mainWindow = new MainWindow(services.UIShell);


                // Must come before the pending changes window, which is built with this host, and
                // before AdjustIconsTheme, which reads its tree view background.
                _uiHost = InitializeUIHost();


                _pendingChangesTool = new PendingChangesToolWindowControl(services.UIShell, _uiHost);

                // Initialize Status Bar Icon Manager
                if (vsCapabilities.HasWpfBasedStatusBar)
                {
                    // WPF-based status bars take the manager the services object supplies; every
                    // other shell gets a new StatusBarIconManager.
                    _statusBarIconManager = services.PriveLixStatusBarIconManager;
                }
                else
                {
                    _statusBarIconManager = new StatusBarIconManager(false);
                }

                // Both click events of this manager are hooked later, in ConnectStatusIcons, not
                // here.
                _statusIconsManager = new StatusIconsManager(services.Shell, services.UIShell, _statusBarIconManager,
                    sccProviderService, services.RegisterScciProvider, vsCapabilities.HasBrokenSccGlyphRefresh);

                _solutionExplorer = new SolutionExplorer(services.UIShell);

                // Initialize text manager
                if (vsCapabilities.HasMefBasedQuickDiff)
                {
                    // With MEF-based quick diff the text manager must come from that service, and
                    // its absence aborts construction; otherwise a TextManager is built over the
                    // running document table.
                    if (_services.QuickDiffService == null)
                    {
                        throw new Exception("PriveLix internal error: unable to initialize QuickDiff subsystem. Please contact support@vendor.example.");
                    }
                    _textManager = _services.QuickDiffService.GetTextManager();
                }
                else
                {
                    _textManager = new TextManager(services.RunningDocumentTable, services.TextManager, services.FontAndColorStorage);
                }

                // Internal diff needs both the diff service and the preview tab service, and
                // either one missing aborts construction. Without the capability both properties
                // stay null, which OpenDocumentInPreviewTab treats as the cue to open documents
                // the plain way.
                if (vsCapabilities.HasInternalDiff)
                {
                    if (_services.InternalDiffService == null)
                    {
                        throw new Exception("PriveLix internal error: InternalDiffService is inaccessible." +
                            "Please contact support@vendor.example.");
                    }
                    InternalDiffService = _services.InternalDiffService;

                    if (_services.PreviewTabService == null)
                    {
                        throw new Exception("PriveLix internal error: PreviewTabService is inaccessible." +
                            "Please contact support@vendor.example.");
                    }
                    PreviewTabService = _services.PreviewTabService;
                }

                // The merge service is checked the same way; without the capability
                // InternalMergeService stays null.
                if (vsCapabilities.HasInternalMerge)
                {
                    if (_services.InternalMergeService == null)
                    {
                        throw new Exception("PriveLix internal error: InternalMergeService is inaccessible." +
                            "Please contact support@vendor.example.");
                    }
                    InternalMergeService = _services.InternalMergeService;
                }

                _uiContextManager = new UIContextManager(_services.MonitorSelection);

                _unloadedProjectsTracker = new UnloadedProjectsTracker(_services.Solution);

                // Needs _uiHost and _statusIconsManager, both set above.
                AdjustIconsTheme();

                // Last step, so all fields it touches (the UI host, the pending changes window,
                // the services) are ready.
                ConnectEvents();
            }
            catch (Exception e)
            {
                Log.ReportException(e);
                MessageBox.Show(
                    "PriveLix initialization failed. For more details check the PriveLix logs.",
                    "PriveLix");
                // Rethrowing after the message box means the caller also sees the failure.
                throw;
            }
        }

        #region IPriveLix Members

        public ITextManager TextManager
        {
            get { return _textManager; }
        }

        public IVisualStudioStatusIcons VisualStudioStatusIcons
        {
            get { return this; }
        }

        /// <summary>
        /// Raised by Exec; handlers may fill OutParam, which Exec copies back into the caller's
        /// output VARIANT.
        /// </summary>
        public event CommandExecEventHandler CommandExec;

        /// <summary>
        /// Answered by QueryStatus; with several handlers attached only the last one's return value
        /// counts.
        /// </summary>
        public event CommandQueryStatusEventHandler CommandQueryStatus;

        public event CommandQueryTextEventHandler CommandQueryText;

        /// <summary>
        /// Raised before files or folders are added; after the event the result field of each node
        /// is read back as that item's verdict.
        /// </summary>
        public event QueryAddNodesEventHandler QueryAddNodes;

        public event NodesAddedEventHandler NodesAdded;

        public event QueryRenameNodesEventHandler QueryRenameNodes;

        public event NodesRenamedEventHandler NodesRenamed;

        public event QueryRemoveNodesEventHandler QueryRemoveNodes;
        public event NodesRemovedEventHandler NodesRemoved;

        /// <summary>
        /// Raised after the shell opens a solution, before it closes one and after it has closed,
        /// with this object as sender and null event arguments.
        /// </summary>
        public event EventHandler SolutionOpened;
        public event EventHandler SolutionClosing;
        public event EventHandler SolutionClosed;
        public event SelectionChangedEventHandler SelectionChanged;

        public IPendingChangesWindow PendingChangesWindow
        {
            get { return _pendingChangesTool; }
        }

        /// <summary>
        /// Highlighted text uses a fixed white foreground on a fixed background colour; only the R,
        /// G and B components reach Win32.RGB, so the alpha of 0 has no effect.
        /// </summary>
        public void SetStatusText(string text, bool highlight)
        {
            IVsStatusbar statusBar = _services.StatusBar;
            if (highlight)
            {
                System.Drawing.Color color = Color.White;
                System.Drawing.Color backgroundColor = System.Drawing.Color.FromArgb(0, 49, 106, 197);

                uint textColor = Win32.RGB(color.R, color.G, color.B);

                uint backgroundColorIndex = Win32.RGB(backgroundColor.R, backgroundColor.G, backgroundColor.B);

                statusBar.SetColorText(text, textColor, backgroundColorIndex);
            }
            else
            {
                statusBar.SetText(text);
            }
        }

        /// <summary>
        /// Sends a fixed GUID string as a VARIANT argument through the host command dispatcher. The
        /// VARIANT lives in 256 bytes of unmanaged memory; the inner finally clears it, which frees
        /// its string, and the outer finally then frees the block, in that order, even when Exec
        /// throws.
        /// </summary>
        public void ShowOptionsPage()
        {
            Guid cmdGuid = NativeMethods.GUID_VSStandardCommandSet97;

            IntPtr pvaIn = Marshal.AllocHGlobal(256);
            try
            {
                Marshal.GetNativeVariantForObject("74E2C0B0-8415-46b9-8CD0-9D760CD5D434", pvaIn);
                try
                {
                    _services.HostCommandDispatcher.Exec(ref cmdGuid, 264, 0, pvaIn, IntPtr.Zero);
                }
                finally
                {
                    Win32.VariantClear(pvaIn);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(pvaIn);
            }
        }

        #endregion

        #region IPackageService members

        /// <summary>
        /// The flag is set only after every subscription below has succeeded; DisconnectEvents
        /// undoes the same subscriptions using the stored cookies.
        /// </summary>
        public void ConnectEvents()
        {
            if (_connectedToEvents)
                return;

            IVsSolution solution = _services.Solution;

            // Solution hierarchy events
            solution.AdviseSolutionEvents(this, out _solutionEventsCookie);
            // The solution object may also be a hierarchy; when it is, its events go through the
            // native extender with isSolution set to true.
            IVsHierarchy hierarchy = solution as IVsHierarchy;
            if (hierarchy != null)
                AdviseHierarchyEvents(hierarchy, true);

            // Track project document
            ConnectTrackProjectDocuments();


            // The pending changes window's two actions run the matching commands, and only when
            // QueryStatus reports them enabled.
            _pendingChangesTool.PrimaryAction += new MethodInvoker(OnPendingChangesPrimaryAction);
            _pendingChangesTool.SecondaryAction += new MethodInvoker(OnPendingChangesSecondaryAction);

            // Selection event. Update status on selection changes, connected to native code
            _services.MonitorSelection.AdviseSelectionEvents(this, out _selectionEventsCookie);

            // The settings event re-runs AdjustIconsTheme, so a theme change switches the icon
            // set.
            _uiHost.ConnectEvents();
            _uiHost.SettingsChanged += OnUiHostSettingsChanged;

            // All connected
            _connectedToEvents = true;
        }


        /// <summary>
        /// Removing with new delegates works because delegates over the same method and target
        /// compare equal, so they match the ones ConnectEvents added.
        /// </summary>
        public void DisconnectEvents()
        {
            if (!_connectedToEvents)
                return;

            _uiHost.SettingsChanged -= OnUiHostSettingsChanged;

            _pendingChangesTool.PrimaryAction -= new MethodInvoker(OnPendingChangesPrimaryAction);
            _pendingChangesTool.SecondaryAction -= new MethodInvoker(OnPendingChangesSecondaryAction);

            DisconnectTrackProjectDocuments();

            IVsSolution solution = _services.Solution;
            // The cookie from ConnectEvents identifies which solution subscription to end.
            solution.UnadviseSolutionEvents(_solutionEventsCookie);

            IVsHierarchy hierarchy = solution as IVsHierarchy;
            if (hierarchy != null)
                UnadviseHierarchyEvents(hierarchy, true);

            _services.MonitorSelection.UnadviseSelectionEvents(_selectionEventsCookie);

            _uiHost.DisconnectEvents();

            _connectedToEvents = false;
        }

        #endregion

        #region IPriveLixStatusIcons members

        /// <summary>
        /// Shells that refresh status icons by themselves need no invalidation; on the others every
        /// cached status is invalidated so the new icon set is drawn.
        /// </summary>
        public void SetHighContrastIcons(bool highContrast)
        {
            _statusIconsManager.SetHighContrastIcons(highContrast);
            if (!_vsCapabilities.HasStatusIconAutoRefresh)
                InvalidateAllStatuses();


        }

        /// <summary>
        /// Only the Metro UI switches between dark and light icons, judged from the tree view
        /// background colour. Runs at construction and again on every settings change of the UI
        /// host.
        /// </summary>
        private void AdjustIconsTheme()
        {
            if (IsMetroUI)
            {
                bool isDarkTheme = ColorUtils.CanBeConsideredDark(_uiHost.GetTreeViewBackground());
                _statusIconsManager.SetDarkThemeIcons(isDarkTheme);
                if (!_vsCapabilities.HasStatusIconAutoRefresh)
                    InvalidateAllStatuses();
            }
        }


        #endregion

        #region Events support

        /// <summary>
        /// Opens the shell's per-user registry root for writing; the caller owns the returned key
        /// and should dispose it. Throws when the shell property can't be read.
        /// </summary>
        public RegistryKey UserRegistryRoot
        {
            get
            {
                object objKey;
                int hr = _services.Shell.GetProperty((int)__VSSPROPID.VSSPROPID_VirtualRegistryRoot, out objKey);
                NativeMethods.ThrowOnFailure(hr);

                RegistryKey key = Registry.CurrentUser.OpenSubKey((string)objKey, true);
                return key;
            }
        }

        /// <summary>
        /// The cookie is kept in _trackProjectDocumentsCoookie for DisconnectTrackProjectDocuments.
        /// </summary>
        private void ConnectTrackProjectDocuments()
        {
            IVsTrackProjectDocuments2 documents = _services.TrackProjectDocuments2;

            documents.AdviseTrackProjectDocumentsEvents(this, out _trackProjectDocumentsCoookie);
        }

        private void DisconnectTrackProjectDocuments()
        {
            IVsTrackProjectDocuments2 documents = _services.TrackProjectDocuments2;

            documents.UnadviseTrackProjectDocumentsEvents(_trackProjectDocumentsCoookie);
        }


        #endregion

        #region Utility methods

        /// <summary>
        /// True only when the shell reports an open solution and a solution file name is also
        /// known; a solution that is open but has no file name counts as closed. Throws when the
        /// open-state property can't be read.
        /// </summary>
        public bool IsSolutionOpen()
        {

            object pValOpen;
            int hr = _services.Solution.GetProperty((int)__VSPROPID.VSPROPID_IsSolutionOpen, out pValOpen);
            NativeMethods.ThrowOnFailure(hr);

            bool result = (GetSolutionFileName() != null);

            if ((bool)pValOpen)
                return result;

            return false;
        }

        /// <summary>
        /// Returns null when no document window is active. The frame is wrapped without the extra
        /// services that CreateWindowFrame passes.
        /// </summary>
        public IWindowFrame GetActiveDocumentFrame()
        {
            object wf;
            IVsMonitorSelection ms = _services.MonitorSelection;
            int hr = ms.GetCurrentElementValue((uint)VSConstants.VSSELELEMID.SEID_DocumentFrame, out wf);
            NativeMethods.ThrowOnFailure(hr);

            IVsWindowFrame activeFrame = wf as IVsWindowFrame;
            if (activeFrame == null)
                return null;

            return new WindowFrame(activeFrame);
        }

        public int GetActiveDocumentSelectedLine()
        {
            try
            {
                ITextView view = TextManager.GetActiveView();
                if (view == null)
                    return -1;

                TextPosition position = TextManager.GetCaretPosition(view);
                return position.Line + 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        #endregion

        public ISolutionExplorer SolutionExplorer
        {
            get { return _solutionExplorer; }
        }

        public IWorkspaceExplorer WorkspaceExplorer { get; }

        public IUIContextManager UIContextManager
        {
            get { return _uiContextManager; }
        }

        public string GetSolutionFileName()
        {
            return Utils.GetSolutionFileName(_services.Solution);
        }

        /// <summary>
        /// Gets selected folder in Windows Explorer on Create Solution dialog
        /// </summary>
        /// <returns></returns>
        public string GetProjectsDirectory()
        {
            object o;
            _services.Shell.GetProperty((int)__VSSPROPID.VSSPROPID_VisualStudioProjDir, out o);
            return o.ToString();
        }

        /// <summary>
        /// Walks every hierarchy the enumerator yields, keeping only those the solution owns and
        /// leaving out the miscellaneous files project.
        /// </summary>
        public ProjectInfo[] GetSolutionProjects()
        {
            List<ProjectInfo> projects = new List<ProjectInfo>();

            foreach (IVsHierarchy hierarchy in new ProjectsEnumerator(_services.Solution))
            {
                if (VsHierachyHelpers.IsProjectInSolution(hierarchy, _services.Solution))
                    if (!VsHierachyHelpers.IsMiscFilesProject(hierarchy, _services.Solution))
                        projects.Add(VsHierachyHelpers.GetProjectInfo(hierarchy));
            }

            return projects.ToArray();
        }

        #region Solution properties

        /// <summary>
        /// Returns null when the variable doesn't exist, when its value isn't a string, or when
        /// Globals rejects the name with ArgumentException.
        /// </summary>
        public string GetSolutionDTEVariable(string variableName)
        {
            try
            {
                EnvDTE.DTE dte = _services.DTE;
                if (dte.Solution.Globals.get_VariableExists(variableName))
                    return dte.Solution.Globals[variableName] as string;

                return null;
            }
            catch (System.ArgumentException)
            {
                // Let this be here. Globals doesn't supports adding custom variable names -> it's better to get this exception once.
                return null;
            }
        }

        /// <summary>
        /// Persistence follows the value: a null value is still stored but marked not to persist,
        /// so it is not saved with the solution.
        /// </summary>
        public void SetSolutionDTEVariable(string variableName, string value)
        {
            EnvDTE.DTE dte = _services.DTE;

            dte.Solution.Globals[variableName] = value;
            dte.Solution.Globals.set_VariablePersists(variableName, value != null);
        }

        public ISolutionPropertyBag SolutionPropertyBag
        {
            get { return _solutionPropertyBag; }
        }

        public IUserPropertyBag UserPropertyBag
        {
            get { return _userPropertyBag; }
        }

        #endregion

        #region IVsUtility Members

        /// <summary>
        /// True when no solution is open or everything dirty was saved; false only when the user
        /// cancels a save prompt. The null hierarchy asks for the whole solution, and any other
        /// failing HRESULT throws.
        /// </summary>
        public bool SaveAll()
        {
            if (IsSolutionOpen())
            {
                IVsSolution solution = _services.Solution;
                int result = solution.SaveSolutionElement((uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_SaveIfDirty, null, 0);
                if (result == VSConstants.OLE_E_PROMPTSAVECANCELLED)
                    return false;

                NativeMethods.ThrowOnFailure(result);
            }
            return true;
        }

        /// <summary>
        /// Files not in the running document table count as saved and give true; otherwise the
        /// result of the document save is returned, without saving child documents.
        /// </summary>
        public bool SaveDocumentIfDirty(string mkDocument)
        {
            IVsHierarchy hier;
            uint itemId;

            uint docCookie;
            if (!RunningDocumentTable.TryGetDocumentHierarchyItem(_services.RunningDocumentTable,
                mkDocument, out docCookie, out hier, out itemId))
            {
                return true;
            }

            bool result = RunningDocumentTable.SaveDocuments(_services.RunningDocumentTable,
                __VSRDTSAVEOPTIONS.RDTSAVEOPT_SaveNoChildren, hier, itemId, docCookie);

            return result;
        }

        /// <summary>
        /// Same as SaveAll but limited to one project; a cancelled save prompt simply ends the
        /// method without reporting it.
        /// </summary>
        private void SaveProjectIfDirty(IVsHierarchy project)
        {
            if (IsSolutionOpen())
            {
                IVsSolution solution = _services.Solution;

                int result = solution.SaveSolutionElement((uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_SaveIfDirty, project, 0);
                if (result == VSConstants.OLE_E_PROMPTSAVECANCELLED)
                    return;

                NativeMethods.ThrowOnFailure(result);
            }
        }

        /// <summary>
        /// Lists project files open in the running document table, leaving out the solution file
        /// itself and any project that is not part of the solution.
        /// </summary>
        public string[] GetOpenProjectsFileNames()
        {
            List<string> openProjects = new List<string>();

            AllDocumentsEnumerator docs = new AllDocumentsEnumerator(_services.RunningDocumentTable);
            foreach (DocumentInfo info in docs)
            {
                if (info.LooksLikeFile && info.IsProjectOrSolution &&
                    !FileUtils.ArePathsEqual(info.FileName, GetSolutionFileName()))
                {
                    if (VsHierachyHelpers.IsProjectInSolution(info.Hier, _services.Solution))
                        openProjects.Add(info.FileName);
                }
            }

            return openProjects.ToArray();
        }

        /// <summary>
        /// Handed back by DisableFileReload; disposing it ends the file-change ignore for the
        /// documents captured at that moment.
        /// </summary>
        private class DisableFileReloadState : IDisposable
        {
            private readonly IVsFileChangeEx changeService;
            private readonly IList<string> documents;

            public DisableFileReloadState(IVsFileChangeEx changeService, IList<string> documents)
            {
                this.changeService = changeService;
                this.documents = documents;
            }

            public void Dispose()
            {
                foreach (string docName in documents)
                {
                    // NOTE: As we are going to ignore changed flag we should update the timestamp so we do not receive notification about stale files.
                    changeService.SyncFile(docName);
                    // Passing 0 ends the ignore that DisableFileReload began with 1.
                    changeService.IgnoreFile(0, docName, 0);
                }
            }
        }

        /// <summary>
        /// Covers only documents open at this moment: each is ignored by the file change service
        /// and remembered. Documents opened later are neither ignored nor touched on dispose. Use
        /// it in a using block so the ignore ends even on failure.
        /// </summary>
        public IDisposable DisableFileReload()
        {
            AllDocumentsEnumerator docs = new AllDocumentsEnumerator(_services.RunningDocumentTable);
            IVsFileChangeEx changeService = _services.FileChangeEx;
            IList<string> myList = new List<string>();
            foreach (DocumentInfo info in docs)
            {
                changeService.IgnoreFile(0, info.MkDocument, 1);
                myList.Add(info.MkDocument);
            }
            return new DisableFileReloadState(changeService, myList);
        }

        /// <summary>
        /// Closes the solution without saving and reopens the same file. Returns false only when
        /// the file has vanished in between, which leaves the solution closed; with no solution
        /// open there is nothing to do and true is returned.
        /// </summary>
        public bool ReloadSolution()
        {
            if (IsSolutionOpen())
            {
                string solutionName = GetSolutionFileName();

                IVsSolution solution = _services.Solution;
                // The file name is read before closing, because after the close there is no
                // solution left to ask.
                int hr = solution.CloseSolutionElement((uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_NoSave, null, 0);
                NativeMethods.ThrowOnFailure(hr);

                // If solution file has been removed, do not restore it
                if (!File.Exists(solutionName))
                    return false;

                hr = solution.OpenSolutionFile(1, solutionName);
                NativeMethods.ThrowOnFailure(hr);
            }

            return true;
        }

        /// <summary>
        /// On shells with background solution load, waits until the whole solution is loaded, with
        /// a flag that forbids cancelling; other shells return at once.
        /// </summary>
        public void EnsureSolutionIsLoaded()
        {
            if (_vsCapabilities.HasBackgroundSolutionLoad)
            {
                IVsSolution4 vsSolution4 = (IVsSolution4)_services.Solution;
                int hr = vsSolution4.EnsureSolutionIsLoaded(Microsoft.VisualStudio.Shell.Interop.__VSBSLFLAGS.VSBSLFLAGS_NotCancelable);
                NativeMethods.ThrowOnFailure(hr);
            }
        }

        /// <summary>
        /// Get paths of files opened in editors and project designers.
        /// </summary>
        /// <returns></returns>
        public string[] GetRunningFileDocuments()
        {
            List<string> openDocs = new List<string>();

            AllDocumentsEnumerator docs = new AllDocumentsEnumerator(_services.RunningDocumentTable);
            foreach (DocumentInfo info in docs)
            {
                // Only entries that look like files are listed, which leaves out entries that are
                // not files on disk.
                if (info.LooksLikeFile)
                    openDocs.Add(info.FileName);
            }

            return openDocs.ToArray();
        }


        /// <summary>
        /// Builds a case-insensitive set of the requested names and walks all open documents once.
        /// The result becomes false if a matching document can't be reloaded or its reload returns
        /// a non-zero HRESULT; documents without IVsPersistDocData are passed over without changing
        /// it. For example, with one file reloadable and reloaded with 0 and another not
        /// reloadable, the first is reloaded and the method returns false.
        /// </summary>
        public bool ReloadDocuments(string[] documentFileNames)
        {
            bool result = true;

            CaseInsensitiveHashtable hashFiles = new CaseInsensitiveHashtable(documentFileNames.Length);
            foreach (string f in documentFileNames)
                hashFiles[f] = null;

            AllDocumentsEnumerator docs = new AllDocumentsEnumerator(_services.RunningDocumentTable);
            foreach (DocumentInfo info in docs)
            {
                if (info.LooksLikeFile && hashFiles.ContainsKey(info.FileName))
                {
                    IVsPersistDocData persist = info.UnkObj as IVsPersistDocData;
                    if (persist != null)
                    {
                        int isReloadable;
                        persist.IsDocDataReloadable(out isReloadable);
                        int hr = 0;
                        if (isReloadable != 0)
                            hr = persist.ReloadDocData(0);

                        if (isReloadable == 0 || hr != 0)
                            result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Closes each open document whose name is listed, without saving, using its running
        /// document cookie; listed names that aren't open are ignored, and case does not matter.
        /// </summary>
        public void CloseDocuments(string[] documentFileNames)
        {
            CaseInsensitiveHashtable hashFiles = new CaseInsensitiveHashtable(documentFileNames.Length);
            foreach (string f in documentFileNames)
                hashFiles[f] = null;

            IVsSolution solution = _services.Solution;

            AllDocumentsEnumerator docs = new AllDocumentsEnumerator(_services.RunningDocumentTable);
            foreach (DocumentInfo info in docs)
            {
                if (info.LooksLikeFile && hashFiles.ContainsKey(info.FileName))
                {
                    solution.CloseSolutionElement((uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_NoSave, null, info.Cookie);
                }
            }
        }

        public void OpenSolution(string name)
        {
            IVsSolution solution = _services.Solution;
            uint fExpandSolution = 0;
            int hr = solution.OpenSolutionFile(fExpandSolution, name);
            NativeMethods.ThrowOnFailure(hr);
        }


        /// <summary>
        /// Opens the file through its owning project in the primary logical view, with an empty
        /// GUID for the editor type. Returns null when the shell gives back no frame; otherwise
        /// shows the frame and wraps it. A failing HRESULT throws.
        /// </summary>
        public IWindowFrame OpenDocument(string fileName)
        {

            // Open the document
            IVsUIHierarchy uiHierarchy;
            uint itemid;
            IVsWindowFrame windowFrame;
            IVsUIShellOpenDocument goe = _services.UIShellOpenDocument;

            Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider;
            Guid unused = new Guid();
            int result = goe.OpenDocumentViaProjectWithSpecific(fileName,
                (uint)(__VSSPECIFICEDITORFLAGS.VSSPECIFICEDITOR_DoOpen | __VSSPECIFICEDITORFLAGS.VSSPECIFICEDITOR_UseView),
                ref unused, // Guid EditorType
                null, // logical view
                ref LogViewID.Primary, // Guid LogicalView ID
                out serviceProvider,
                out uiHierarchy, out itemid, out windowFrame);
            NativeMethods.ThrowOnFailure(result);

            if (windowFrame == null)
                return null;

            // Bring the window frame to front
            windowFrame.Show();

            return new WindowFrame(windowFrame);
        }

        /// <summary>
        /// Without the preview tab service this is a plain OpenDocument. Otherwise the previewing
        /// context is held only while the document opens, and is released when the using block
        /// ends, even if OpenDocument throws.
        /// </summary>
        public IWindowFrame OpenDocumentInPreviewTab(string fileName)
        {
            if (PreviewTabService == null)
            {
                // fall back operations for old VS
                return OpenDocument(fileName);
            }

            using (PreviewTabService.SetPreviewingContext())
            {
                return OpenDocument(fileName);
            }

        }

        #endregion

        #region IVsShell Members

        /// <summary>
        /// Provides the owner window for any dialog boxes that you create. This enables
        /// dialog boxes to be modal to the VS environment.
        /// </summary>
        public IWin32Window GetMainWindow()
        {
            return _mainWindow;
        }

        /// <summary>
        /// Enables or disables all its top-level windows and all their descendants.
        /// We attempt to call it when we display modal dialog boxes.
        /// </summary>
        /// <param name="enable">true to enable, false to disable. </param>
        public void EnableModeless(bool enable)
        {
            IVsUIShell shell = _services.UIShell;
            shell.EnableModeless(enable ? 1 : 0);
        }

        #endregion

        #region PriveLix to VS interop

        /// <summary>
        /// Turns the input VARIANT into an object, lets CommandExec handlers fill OutParam, and
        /// writes it back only when the caller supplied an output VARIANT. With no handler nothing
        /// is touched; exceptions are logged, not passed on.
        /// </summary>
        public void Exec(int commandId, IntPtr pvaIn, IntPtr pvaOut)
        {
            try
            {
                if (CommandExec != null)
                {
                    object inParameter = null;
                    if (pvaIn != IntPtr.Zero)
                        inParameter = Marshal.GetObjectForNativeVariant(pvaIn);

                    // The third argument tells handlers whether the caller expects an output
                    // value.
                    CommandEventArgs args = new CommandEventArgs(commandId, inParameter, pvaOut != IntPtr.Zero);

                    CommandExec.Invoke(this, args);

                    if (pvaOut != IntPtr.Zero)
                        Marshal.GetNativeVariantForObject(args.OutParam, pvaOut);
                }
            }
            catch (Exception exception)
            {
                Log.ReportException(exception);
            }
        }


        /// <summary>
        /// Returns the empty string when no handler is attached or a handler throws; with several
        /// handlers only the last one's return value is kept.
        /// </summary>
        public string QueryCommandText(int commandId)
        {
            string result = string.Empty;
            try
            {
                if (CommandQueryText != null)
                    result = CommandQueryText(this, new CommandEventArgs(commandId, null, false));
            }
            catch (Exception exception)
            {
                Log.ReportException(exception);
            }

            return result;
        }


        /// <summary>
        /// A default CommandState is the answer when nobody handles the query or a handler throws.
        /// </summary>
        public CommandState QueryStatus(int commandId)
        {
            CommandState result = new CommandState();

            try
            {
                if (CommandQueryStatus != null)
                    result = CommandQueryStatus(this, new CommandEventArgs(commandId, null, false));
            }
            catch (Exception exception)
            {
                Log.ReportException(exception);
            }

            return result;
        }

        /// <summary>
        /// Passing 0 asks the shell to refresh command UI without forcing an immediate update.
        /// </summary>
        public void UpdateCommandState()
        {
            IVsUIShell shell = _services.UIShell;
            shell.UpdateCommandUI(0);
        }

        #endregion

        #region IVsSolutionEvents Members

        /// <summary>
        /// Passes the hierarchy to the native extender as an IUnknown pointer, whose reference is
        /// released right after the call whatever happens. The result is only logged: for a
        /// hierarchy that isn't intercepted the project type GUID is logged when it can be read,
        /// the out-of-thunks code logs itself, and anything else passes silently.
        /// </summary>
        static void AdviseHierarchyEvents(IVsHierarchy hierarchy, bool isSolution)
        {
            int hr;
            IntPtr hierarchyUnk = Marshal.GetIUnknownForObject(hierarchy);
            try
            {
                hr = VisualStudioExtender.Instance.AdviseHierarchyEvents(hierarchyUnk, isSolution);
            }
            finally
            {
                Marshal.Release(hierarchyUnk);
            }

            // The type GUID is read from the root item; if that read fails, nothing is logged.
            if (hr == E_HIERARCHY_NOT_INTERCEPTED)
            {
                Guid projectType;
                hr = hierarchy.GetGuidProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_TypeGuid, out projectType);

                if (hr == VSConstants.S_OK)
                {
                    Log.Error("Project type {0} is not supported by PriveLix.",
                        projectType);
                }
            }
            else if (hr == E_OUT_OF_THUNKS)
            {
                Log.Error("PriveLix internal error {0}. Please contact support@vendor.example.",
                    hr);
            }
        }

        static void UnadviseHierarchyEvents(IVsHierarchy hierarchy, bool isSolution)
        {
            IntPtr hierarchyUnk = Marshal.GetIUnknownForObject(hierarchy);
            try
            {
                VisualStudioExtender.Instance.UnadviseHierarchyEvents(hierarchyUnk, isSolution);
            }
            finally
            {
                Marshal.Release(hierarchyUnk);
            }
        }

        /// <summary>
        /// Any failing property read counts as not being in a batch, as it does in
        /// IsInSyncDemandLoadProjectBatch.
        /// </summary>
        bool IsInBackgroundIdleLoadProjectBatch()
        {
            IVsSolution solution = _services.Solution;
            object isBackgroundIdleLoadProjectBatch;
            int hr = solution.GetProperty((int)__VSPROPID4.VSPROPID_IsInBackgroundIdleLoadProjectBatch, out isBackgroundIdleLoadProjectBatch);
            return hr == VSConstants.S_OK && (bool)isBackgroundIdleLoadProjectBatch;
        }

        bool IsInSyncDemandLoadProjectBatch()
        {
            IVsSolution solution = _services.Solution;
            object isBackgroundIdleLoadProjectBatch;
            int hr = solution.GetProperty((int)__VSPROPID4.VSPROPID_IsInSyncDemandLoadProjectBatch, out isBackgroundIdleLoadProjectBatch);
            return hr == VSConstants.S_OK && (bool)isBackgroundIdleLoadProjectBatch;
        }

        /// <summary>
        /// Handles only projects of this solution. Hierarchy events are advised first, and the
        /// unload state is read before HandleAfterOpenProject so it reflects the state from before
        /// this open. The project tree is walked next so the caches are filled before
        /// ProjectOpened. During background or sync-demand load batches, the save and ProjectOpened
        /// steps are skipped.
        /// </summary>
        public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            try
            {
                if (VsHierachyHelpers.IsProjectInSolution(pHierarchy, _services.Solution))
                {
                    AdviseHierarchyEvents(pHierarchy, false);

                    bool isProjectReloaded = _unloadedProjectsTracker.IsProjectUnloaded(pHierarchy);


                    _unloadedProjectsTracker.HandleAfterOpenProject(pHierarchy, fAdded);


                    // Walk project tree to update project caches, before sending "ProjectOpened" events
                    WalkProject(pHierarchy);

                    // In case of background/sync demand solution load, OnAfterOpenProject is called from a load batch;
                    // source control actions are skipped in that mode
                    bool isBackgroundIdleLoadProjectBatch = IsInBackgroundIdleLoadProjectBatch();
                    bool isSyncDemandLoadProjectBatch = IsInSyncDemandLoadProjectBatch();
                    if (!isBackgroundIdleLoadProjectBatch && !isSyncDemandLoadProjectBatch)
                    {
                        // Newly added projects (fAdded not 0) are saved if dirty before
                        // ProjectOpened fires.
                        if (fAdded != 0)
                            SaveProjectIfDirty(pHierarchy);
                        if (ProjectOpened != null)
                        {
                            ProjectInfo projectInfo = VsHierachyHelpers.GetProjectInfo(pHierarchy);
                            // A project the tracker held as unloaded is reported as not added,
                            // whatever fAdded says: fAdded 1 for such a project gives
                            // ProjectOpened(false, info).
                            if (isProjectReloaded)
                            {
                                ProjectOpened(false, projectInfo);
                            }
                            else
                            {
                                ProjectOpened(fAdded != 0, projectInfo);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
            return VSConstants.S_OK;
        }

        public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Hierarchy events are unadvised only while the project is available; the tracker is told
        /// about the close in either case.
        /// </summary>
        public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            try
            {
                if (VsHierachyHelpers.IsProjectInSolution(pHierarchy, _services.Solution))
                {

                    if (VsHierachyHelpers.IsProjectAvailable(pHierarchy))
                    {
                        UnadviseHierarchyEvents(pHierarchy, false);
                    }

                    _unloadedProjectsTracker.HandleBeforeCloseProject(pHierarchy, fRemoved);
                }
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The real hierarchy, not the stub, identifies the project for the tracker.
        /// </summary>
        public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            try
            {
                if (VsHierachyHelpers.IsProjectInSolution(pRealHierarchy, _services.Solution))
                {
                    _unloadedProjectsTracker.HandleAfterLoadProject(pRealHierarchy);
                }
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
            return VSConstants.S_OK;
        }

        public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }

        #endregion

        #region IVsSelectionEvents Members

        /// <summary>
        /// Listeners get an empty SelectionChangedEventArgs; neither the old nor the new selection
        /// is passed on, and this handler has no try/catch of its own.
        /// </summary>
        public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld,
            IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
        {
            if (SelectionChanged != null)
                SelectionChanged(this, new SelectionChangedEventArgs());
            return VSConstants.S_OK;
        }

        public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
        {
            return VSConstants.S_OK;
        }

        public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
        {
            return VSConstants.S_OK;
        }


        #endregion

        #region IVsSolutionEvents5 Members

        /// <summary>
        /// Mirrors OnAfterLoadProject: the tracker records the unload, keyed by the real hierarchy.
        /// </summary>
        public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
        {
            try
            {
                if (VsHierachyHelpers.IsProjectInSolution(pRealHierarchy, _services.Solution))
                {
                    _unloadedProjectsTracker.HandleBeforeUnloadProject(pRealHierarchy);
                }
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
            return VSConstants.S_OK;
        }

        #endregion

        #region IVsSolutionEvents Members
        public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
        {
            try
            {
                // The tracker is told before SolutionOpened fires.
                _unloadedProjectsTracker.HandleAfterOpenSolution();

                if (SolutionOpened != null)
                    SolutionOpened(this, null);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }

            return VSConstants.S_OK;
        }


        public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
        {
            return VSConstants.S_OK;
        }


        public int OnBeforeCloseSolution(object pUnkReserved)
        {
            try
            {
                if (SolutionClosing != null)
                    SolutionClosing(this, null);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
            return VSConstants.S_OK;
        }


        /// <summary>
        /// The user property bag and the native extender's solution caches are cleared only after
        /// SolutionClosed has fired, so listeners can still read them during the event.
        /// </summary>
        public int OnAfterCloseSolution(object pUnkReserved)
        {
            try
            {
                _unloadedProjectsTracker.HandleAfterCloseSolution();

                if (SolutionClosed != null)
                    SolutionClosed(this, null);

                _userPropertyBag.Clear();
                VisualStudioExtender.Instance.ClearSolutionCaches();
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
            return VSConstants.S_OK;
        }

        #endregion

        #region IVsTrackProjectDocumentsEvent2

        /// <summary>
        /// Each file becomes a node that is not a directory. After QueryAddNodes, each node's
        /// result goes into rgResults, and the summary turns to AddNotOK if any node is refused.
        /// For example, three files where only the second is refused give AddOK, AddNotOK, AddOK
        /// and a summary of AddNotOK.
        /// </summary>
        public int OnQueryAddFiles(IVsProject pProject, int cFiles, string[] rgpszMkDocuments, VSQUERYADDFILEFLAGS[] rgFlags,
            VSQUERYADDFILERESULTS[] pSummaryResult, VSQUERYADDFILERESULTS[] rgResults)
        {
            try
            {
                QueryAddNodesEventArgs.Node[] nodes = new QueryAddNodesEventArgs.Node[cFiles];
                for (int i = 0; i < cFiles; i++)
                {
                    nodes[i] = new QueryAddNodesEventArgs.Node(rgpszMkDocuments[i], false);
                }
                if (QueryAddNodes != null)
                    QueryAddNodes(this, new QueryAddNodesEventArgs(nodes));
                pSummaryResult[0] = VSQUERYADDFILERESULTS.VSQUERYADDFILERESULTS_AddOK;
                if (rgResults == null)
                    rgResults = new VSQUERYADDFILERESULTS[cFiles];
                for (int i = 0; i < cFiles; i++)
                {
                    rgResults[i] = nodes[i].result ? VSQUERYADDFILERESULTS.VSQUERYADDFILERESULTS_AddOK : VSQUERYADDFILERESULTS.VSQUERYADDFILERESULTS_AddNotOK;
                    if (!nodes[i].result)
                        pSummaryResult[0] = VSQUERYADDFILERESULTS.VSQUERYADDFILERESULTS_AddNotOK;
                }
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
            return VSConstants.S_OK;
        }


        /// <summary>
        /// Only the document paths are passed on; the per-project grouping in rgpProjects and
        /// rgFirstIndices is not used.
        /// </summary>
        public int OnAfterAddFilesEx(int cProjects, int cFiles, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments,
           VSADDFILEFLAGS[] rgFlags)
        {
            try
            {
                ExecuteNodesAdded(rgpszMkDocuments, false);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Same scheme as OnQueryAddFiles, with every node flagged as a directory and the directory
        /// result values.
        /// </summary>
        public int OnQueryAddDirectories(IVsProject pProject, int cDirectories, string[] rgpszMkDocuments, VSQUERYADDDIRECTORYFLAGS[] rgFlags,
            VSQUERYADDDIRECTORYRESULTS[] pSummaryResult, VSQUERYADDDIRECTORYRESULTS[] rgResults)
        {
            try
            {
                QueryAddNodesEventArgs.Node[] nodes = new QueryAddNodesEventArgs.Node[cDirectories];
                for (int i = 0; i < cDirectories; i++)
                {
                    nodes[i] = new QueryAddNodesEventArgs.Node(rgpszMkDocuments[i], true);
                }
                if (QueryAddNodes != null)
                    QueryAddNodes(this, new QueryAddNodesEventArgs(nodes));
                pSummaryResult[0] = VSQUERYADDDIRECTORYRESULTS.VSQUERYADDDIRECTORYRESULTS_AddOK;
                if (rgResults == null)
                    rgResults = new VSQUERYADDDIRECTORYRESULTS[cDirectories];
                for (int i = 0; i < cDirectories; i++)
                {
                    rgResults[i] = nodes[i].result ? VSQUERYADDDIRECTORYRESULTS.VSQUERYADDDIRECTORYRESULTS_AddOK : VSQUERYADDDIRECTORYRESULTS.VSQUERYADDDIRECTORYRESULTS_AddNotOK;
                    if (!nodes[i].result)
                        pSummaryResult[0] = VSQUERYADDDIRECTORYRESULTS.VSQUERYADDDIRECTORYRESULTS_AddNotOK;
                }
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
            return VSConstants.S_OK;
        }


        public int OnAfterAddDirectoriesEx(int cProjects, int cDirectories, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgpszMkDocuments,
            VSADDDIRECTORYFLAGS[] rgFlags)
        {
            try
            {
                ExecuteNodesAdded(rgpszMkDocuments, true);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// A file entry counts as a directory when the Directory bit is set in its flags; otherwise
        /// verdicts follow the same scheme as the add query, with RenameNotOK in the summary if any
        /// node is refused.
        /// </summary>
        public int OnQueryRenameFiles(IVsProject pProject, int cFiles, string[] rgszMkOldNames, string[] rgszMkNewNames,
            VSQUERYRENAMEFILEFLAGS[] rgFlags, VSQUERYRENAMEFILERESULTS[] pSummaryResult, VSQUERYRENAMEFILERESULTS[] rgResults)
        {
            try
            {
                QueryRenameNodesEventArgs.Node[] nodes = new QueryRenameNodesEventArgs.Node[cFiles];
                for (int i = 0; i < cFiles; i++)
                {
                    nodes[i] = new QueryRenameNodesEventArgs.Node(rgszMkOldNames[i], rgszMkNewNames[i], ((int)rgFlags[i] & (int)VSQUERYRENAMEFILEFLAGS.VSQUERYRENAMEFILEFLAGS_Directory) == (int)VSQUERYRENAMEFILEFLAGS.VSQUERYRENAMEFILEFLAGS_Directory);
                }
                ExecuteQueryRenameNodes(nodes);
                pSummaryResult[0] = VSQUERYRENAMEFILERESULTS.VSQUERYRENAMEFILERESULTS_RenameOK;
                if (rgResults == null)
                    rgResults = new VSQUERYRENAMEFILERESULTS[cFiles];
                for (int i = 0; i < cFiles; i++)
                {
                    rgResults[i] = nodes[i].result ? VSQUERYRENAMEFILERESULTS.VSQUERYRENAMEFILERESULTS_RenameOK : VSQUERYRENAMEFILERESULTS.VSQUERYRENAMEFILERESULTS_RenameNotOK;
                    if (!nodes[i].result)
                        pSummaryResult[0] = VSQUERYRENAMEFILERESULTS.VSQUERYRENAMEFILERESULTS_RenameNotOK;
                }
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
            return VSConstants.S_OK;
        }


        /// <summary>
        /// Every node carries old and new name and a directory flag taken from the Directory bit of
        /// its flags; no verdict is asked for.
        /// </summary>
        public int OnAfterRenameFiles(int cProjects, int cFiles, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgszMkOldNames,
            string[] rgszMkNewNames, VSRENAMEFILEFLAGS[] rgFlags)
        {
            try
            {
                NodesRenamedEventArgs.Node[] nodes = new NodesRenamedEventArgs.Node[cFiles];
                for (int i = 0; i < cFiles; i++)
                {
                    nodes[i] = new NodesRenamedEventArgs.Node(rgszMkOldNames[i], rgszMkNewNames[i], ((int)rgFlags[i] & (int)VSRENAMEFILEFLAGS.VSRENAMEFILEFLAGS_Directory) == (int)VSRENAMEFILEFLAGS.VSRENAMEFILEFLAGS_Directory);
                }
                if (NodesRenamed != null)
                    NodesRenamed(this, new NodesRenamedEventArgs(nodes));
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Every node here is a directory; verdicts and the summary follow the same scheme as
        /// OnQueryRenameFiles.
        /// </summary>
        public int OnQueryRenameDirectories(IVsProject pProject, int cDirs, string[] rgszMkOldNames, string[] rgszMkNewNames,
            VSQUERYRENAMEDIRECTORYFLAGS[] rgFlags, VSQUERYRENAMEDIRECTORYRESULTS[] pSummaryResult, VSQUERYRENAMEDIRECTORYRESULTS[] rgResults)
        {
            try
            {
                QueryRenameNodesEventArgs.Node[] nodes = new QueryRenameNodesEventArgs.Node[cDirs];
                for (int i = 0; i < cDirs; i++)
                {
                    nodes[i] = new QueryRenameNodesEventArgs.Node(rgszMkOldNames[i], rgszMkNewNames[i], true);
                }
                ExecuteQueryRenameNodes(nodes);
                pSummaryResult[0] = VSQUERYRENAMEDIRECTORYRESULTS.VSQUERYRENAMEDIRECTORYRESULTS_RenameOK;
                rgResults = new VSQUERYRENAMEDIRECTORYRESULTS[cDirs];
                for (int i = 0; i < cDirs; i++)
                {
                    rgResults[i] = nodes[i].result ? VSQUERYRENAMEDIRECTORYRESULTS.VSQUERYRENAMEDIRECTORYRESULTS_RenameOK : VSQUERYRENAMEDIRECTORYRESULTS.VSQUERYRENAMEDIRECTORYRESULTS_RenameNotOK;
                    if (!nodes[i].result)
                        pSummaryResult[0] = VSQUERYRENAMEDIRECTORYRESULTS.VSQUERYRENAMEDIRECTORYRESULTS_RenameNotOK;
                }
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
            return VSConstants.S_OK;
        }


        public int OnAfterRenameDirectories(int cProjects, int cDirs, IVsProject[] rgpProjects, int[] rgFirstIndices, string[] rgszMkOldNames,
           string[] rgszMkNewNames, VSRENAMEDIRECTORYFLAGS[] rgFlags)
        {
            try
            {
                NodesRenamedEventArgs.Node[] nodes = new NodesRenamedEventArgs.Node[cDirs];
                for (int i = 0; i < cDirs; i++)
                {
                    nodes[i] = new NodesRenamedEventArgs.Node(rgszMkOldNames[i], rgszMkNewNames[i], true);
                }
                if (NodesRenamed != null)
                    NodesRenamed(this, new NodesRenamedEventArgs(nodes));
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Same scheme as the add query, for removal, with NodeType.File for every entry and
        /// RemoveNotOK in the summary if any node is refused.
        /// </summary>
        public int OnQueryRemoveFiles(IVsProject pProject, int cFiles, string[] rgpszMkDocuments, VSQUERYREMOVEFILEFLAGS[] rgFlags,
            VSQUERYREMOVEFILERESULTS[] pSummaryResult, VSQUERYREMOVEFILERESULTS[] rgResults)
        {
            try
            {
                QueryRemoveNodesEventArgs.Node[] nodes = new QueryRemoveNodesEventArgs.Node[cFiles];
                for (int i = 0; i < cFiles; i++)
                {
                    nodes[i] = new QueryRemoveNodesEventArgs.Node(rgpszMkDocuments[i], NodeType.File);
                }
                if (QueryRemoveNodes != null)
                    QueryRemoveNodes(this, new QueryRemoveNodesEventArgs(nodes));
                pSummaryResult[0] = VSQUERYREMOVEFILERESULTS.VSQUERYREMOVEFILERESULTS_RemoveOK;
                if (rgResults == null)
                    rgResults = new VSQUERYREMOVEFILERESULTS[cFiles];
                for (int i = 0; i < cFiles; i++)
                {
                    rgResults[i] = nodes[i].result ? VSQUERYREMOVEFILERESULTS.VSQUERYREMOVEFILERESULTS_RemoveOK : VSQUERYREMOVEFILERESULTS.VSQUERYREMOVEFILERESULTS_RemoveNotOK;
                    if (!nodes[i].result)
                        pSummaryResult[0] = VSQUERYREMOVEFILERESULTS.VSQUERYREMOVEFILERESULTS_RemoveNotOK;
                }
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
            return VSConstants.S_OK;
        }


        public int OnAfterRemoveFiles(int cProjects, int cFiles, IVsProject[] rgpProjects, int[] rgFirstIndices,
            string[] rgpszMkDocuments, VSREMOVEFILEFLAGS[] rgFlags)
        {
            try
            {
                ExecuteNodesRemoved(cFiles, rgpszMkDocuments, NodeType.File);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Same as OnQueryRemoveFiles with NodeType.Folder for every entry.
        /// </summary>
        public int OnQueryRemoveDirectories(IVsProject pProject, int cDirs, string[] rgpszMkDocuments, VSQUERYREMOVEDIRECTORYFLAGS[] rgFlags,
            VSQUERYREMOVEDIRECTORYRESULTS[] pSummaryResult, VSQUERYREMOVEDIRECTORYRESULTS[] rgResults)
        {
            try
            {
                QueryRemoveNodesEventArgs.Node[] nodes = new QueryRemoveNodesEventArgs.Node[cDirs];
                for (int i = 0; i < cDirs; i++)
                {
                    nodes[i] = new QueryRemoveNodesEventArgs.Node(rgpszMkDocuments[i], NodeType.Folder);
                }
                if (QueryRemoveNodes != null)
                    QueryRemoveNodes(this, new QueryRemoveNodesEventArgs(nodes));
                pSummaryResult[0] = VSQUERYREMOVEDIRECTORYRESULTS.VSQUERYREMOVEDIRECTORYRESULTS_RemoveOK;
                if (rgResults == null)
                    rgResults = new VSQUERYREMOVEDIRECTORYRESULTS[cDirs];
                for (int i = 0; i < cDirs; i++)
                {
                    rgResults[i] = nodes[i].result ? VSQUERYREMOVEDIRECTORYRESULTS.VSQUERYREMOVEDIRECTORYRESULTS_RemoveOK : VSQUERYREMOVEDIRECTORYRESULTS.VSQUERYREMOVEDIRECTORYRESULTS_RemoveNotOK;
                    if (!nodes[i].result)
                        pSummaryResult[0] = VSQUERYREMOVEDIRECTORYRESULTS.VSQUERYREMOVEDIRECTORYRESULTS_RemoveNotOK;
                }
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
            return VSConstants.S_OK;
        }


        public int OnAfterRemoveDirectories(int cProjects, int cDirectories, IVsProject[] rgpProjects, int[] rgFirstIndices,
            string[] rgpszMkDocuments, VSREMOVEDIRECTORYFLAGS[] rgFlags)
        {
            try
            {
                ExecuteNodesRemoved(cDirectories, rgpszMkDocuments, NodeType.Folder);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Source control status changes are accepted and ignored.
        /// </summary>
        public int OnAfterSccStatusChanged(int cProjects, int cFiles, IVsProject[] rgpProjects,
         int[] rgFirstIndices, string[] rgpszMkDocuments, uint[] rgdwSccStatus)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Nodes are built only when someone listens, and every path gets the same isDir value.
        /// </summary>
        private void ExecuteNodesAdded(string[] rgpszMkDocuments, bool isDir)
        {
            if (NodesAdded != null)
            {

                List<NodesAddedEventArgs.Node> nodesList = new List<NodesAddedEventArgs.Node>();

                foreach (string doc in rgpszMkDocuments)
                {
                    nodesList.Add(new NodesAddedEventArgs.Node(doc, isDir));
                }

                NodesAddedEventArgs.Node[] nodes = nodesList.ToArray();
                NodesAdded(this, new NodesAddedEventArgs(nodes));
            }
        }

        private void ExecuteQueryRenameNodes(QueryRenameNodesEventArgs.Node[] nodes)
        {
            if (QueryRenameNodes != null)
                QueryRenameNodes(this, new QueryRenameNodesEventArgs(nodes));
        }

        /// <summary>
        /// The array is sized by the shell's count, so only the first cCount paths are used.
        /// </summary>
        private void ExecuteNodesRemoved(int cCount, string[] rgpszMkDocuments, NodeType nodeType)
        {
            NodesRemovedEventArgs.Node[] nodes = new NodesRemovedEventArgs.Node[cCount];
            for (int i = 0; i < cCount; i++)
            {
                nodes[i] = new NodesRemovedEventArgs.Node(rgpszMkDocuments[i], nodeType);
            }
            if (NodesRemoved != null)
                NodesRemoved(this, new NodesRemovedEventArgs(nodes));
        }

        /// <summary>
        /// Gives the native extender two IUnknown pointers, the service provider and the wrapper;
        /// both references taken by GetIUnknownForObject are released once AttachAll returns.
        /// </summary>
        public void RegisterProjectExtenders()
        {
            IntPtr serviceProviderUnk = Marshal.GetIUnknownForObject(_services.ServiceProvider);

            //Project extenders are using do not inherit from MarshalByRefObject so we need a wrapper
            NativeCallbackSuppressionWrapper wrapper = new NativeCallbackSuppressionWrapper(this);
            IntPtr iunk = Marshal.GetIUnknownForObject(wrapper);

            VisualStudioExtender.Instance.AttachAll(serviceProviderUnk, iunk);

            Marshal.Release(iunk);
            Marshal.Release(serviceProviderUnk);
        }


        #endregion

        #region Status bar icon

        /// <summary>
        /// Unhooks the click handlers first, then disconnects the manager and resets all three
        /// icons to their empty state: no status, zero locks, info hidden.
        /// </summary>
        public void DisconnectStatusIcons()
        {
            _statusIconsManager.StatusBarStatusIconClicked -= new StatusIconsManager.StatusBarIconClickedDelegate(OnStatusBarStatusIconClicked);
            _statusIconsManager.StatusBarLockIconClicked -= new StatusIconsManager.StatusBarIconClickedDelegate(OnStatusBarLockIconClicked);
            _statusIconsManager.StatusBarInfoIconClicked -= new StatusIconsManager.StatusBarIconClickedDelegate(OnStatusBarInfoIconClicked);

            _statusIconsManager.Disconnect();
            SetStatusBarStatusIcon(PathStatus.None);
            SetStatusBarLockIcon(0);
            SetStatusBarInfoIcon(false);
        }

        /// <summary>
        /// The manager is connected before the handlers are hooked; these delegates equal the ones
        /// DisconnectStatusIcons removes, since they share method and target.
        /// </summary>
        public void ConnectStatusIcons()
        {
            _statusIconsManager.Connect();
            _statusIconsManager.StatusBarStatusIconClicked += new StatusIconsManager.StatusBarIconClickedDelegate(OnStatusBarStatusIconClicked);
            _statusIconsManager.StatusBarLockIconClicked += new StatusIconsManager.StatusBarIconClickedDelegate(OnStatusBarLockIconClicked);
            _statusIconsManager.StatusBarInfoIconClicked += new StatusIconsManager.StatusBarIconClickedDelegate(OnStatusBarInfoIconClicked);
        }

        public Icon[] GetSolutionExplorerIcons(bool highContrast)
        {
            return StatusIconsLoader.GetSolutionExplorerIcons(highContrast, false);
        }

        #endregion

        #region ISccStatusProvider Members

        /// <summary>
        /// Status queries from the native extender; each listener answers with a PathStatus, which
        /// the status icons manager turns into an icon index.
        /// </summary>
        public event QueryPathStatusEventHandler QueryPathStatus;
        public event QueryVirtualStatusEventHandler QueryVirtualStatus;
        public event QueryWCStatusEventHandler QueryWCStatus;

        public void InvalidatePathStatus(string[] paths)
        {
            VisualStudioExtender.Instance.InvalidateStatusOnFileChanges(paths);
        }

        public void InvalidateAllStatuses()
        {
            VisualStudioExtender.Instance.InvalidateAllStatus();
        }

        public void SetStatusBarStatusIcon(PathStatus status)
        {
            _statusIconsManager.SetStatusBarStatusIcon(status);
        }

        public void SetStatusBarLockIcon(int lockCount)
        {
            _statusIconsManager.SetStatusBarLockIcon(lockCount);
        }

        public void SetStatusBarInfoIcon(bool show)
        {
            _statusIconsManager.SetStatusBarInfoIcon(show);
        }

        /// <summary>
        /// Gives -1 when no listener is attached; otherwise the listener's PathStatus for the path
        /// is turned into an icon index. GetVirtualStatus and GetWCStatus follow the same rule.
        /// </summary>
        public void GetPathStatus(string path, out int status)
        {
            if (QueryPathStatus == null)
            {
                status = -1;
                return;
            }

            PathStatus pathState = QueryPathStatus(path);
            status = _statusIconsManager.GetIconIndexForPathStatus(pathState);
        }

        /// <summary>
        /// Only the path and the child names reach the listener; the project pointer and cChilds
        /// are not passed on.
        /// </summary>
        public void GetVirtualStatus(IntPtr project, string path, int cChilds, string[] rgpszChilds, out int status)
        {
            if (QueryVirtualStatus == null)
            {
                status = -1;
                return;
            }

            PathStatus solutionState = QueryVirtualStatus(path, rgpszChilds);
            status = _statusIconsManager.GetIconIndexForPathStatus(solutionState);
        }

        public void GetWCStatus(out int status)
        {
            if (QueryWCStatus == null)
            {
                status = -1;
                return;
            }

            PathStatus folderStatus = QueryWCStatus();
            status = _statusIconsManager.GetIconIndexForPathStatus(folderStatus);
        }

        /// <summary>
        /// With no listener the status is None, which gives sccStatus 0. Added gives 1, Modified
        /// and Locked both give 3, and any other status gives uint.MaxValue; the glyph index comes
        /// from the same status in every case.
        /// </summary>
        public void GetSccGlyph(string path, out int glyph, out uint sccStatus)
        {
            PathStatus status = QueryPathStatus != null
                                ? QueryPathStatus(path)
                                : PathStatus.None;

            switch (status)
            {
                case PathStatus.None:
                    sccStatus = 0;
                    break;
                case PathStatus.Added:
                    sccStatus = 1;
                    break;
                case PathStatus.Modified:
                    sccStatus = 3;
                    break;
                case PathStatus.Locked:
                    sccStatus = 3;
                    break;
                default:
                    sccStatus = uint.MaxValue;
                    break;
            }

            glyph = _statusIconsManager.GetIconIndexForPathStatus(status);
        }

        #endregion

        #region IPriveLixToNativeInterop Members

        /// <summary>
        /// Raised from the native extender's callbacks below; where a callback has an isBegin flag
        /// it is passed through, so listeners can tell the start of an operation from its end.
        /// </summary>
        public event AddItemEventHandler AddItem;
        public event DeleteItemBeginEventHandler DeleteItemBegin;
        public event DeleteItemEndEventHandler DeleteItemEnd;

        public event ProjectOpenedEventHandler ProjectOpened;
        public event CreateProjectEventHandler CreateProject;
        public event WalkProjectEventHandler BeginProjectWalk;
        public event WalkProjectEventHandler EndProjectWalk;

        public event DropEventHandler Drop;
        public event BeforeDropEventHandler BeforeDrop;
        public event DropNotifyEventHandler DropNotify;

        public event SetPropertyHandler SetProperty;
        public event ExecCommandHandler ExecCommand;

        public event CutCopyEventHandler Cut;
        public event CutCopyEventHandler Copy;
        public event PasteEventHandler Paste;

        public event SaveItemEventHandler SaveItem;

        public event QueryEditFilesHandler QueryEditFiles;

        public event RequestOptionPageHandler RequestOptionPage;

        /// <summary>
        /// The open-file add operation maps to CloneFile and every other operation to AddNewItem.
        /// </summary>
        public void OnVsProjectAddItem(IntPtr project, uint addOp, bool isBegin)
        {
            VSADDITEMOPERATION op = (VSADDITEMOPERATION)addOp;

            AddType t = op == VSADDITEMOPERATION.VSADDITEMOP_OPENFILE ? AddType.CloneFile : AddType.AddNewItem;

            if (AddItem != null)
                AddItem(this, new AddItemEventArgs(t), isBegin);
        }


        /// <summary>
        /// Only the begin call collects items: the delete handler pointer is cast to the hierarchy,
        /// and the tree under itemId is gathered into nodes. DeleteFromStorage makes it a delete
        /// and any other operation a removal from the project. The end call only raises
        /// DeleteItemEnd.
        /// </summary>
        public void OnVsHierarchyDeleteItem(IntPtr pHandler, uint deleteOP, uint itemId, bool isBegin)
        {
            if (isBegin)
            {

                IVsHierarchyDeleteHandler dh = (IVsHierarchyDeleteHandler)Marshal.GetObjectForIUnknown(pHandler);
                IVsHierarchy h = (IVsHierarchy)dh;


                List<RemoveItemsEventArgs.Node> nodes = new List<RemoveItemsEventArgs.Node>();

                VsHierachyHelpers.GetProjectTreeInfo(nodes, h, itemId);

                RemoveItemsEventArgs.Node[] xnodes = nodes.ToArray();



                RemoveType t = deleteOP == (uint)__VSDELETEITEMOPERATION.DELITEMOP_DeleteFromStorage ? RemoveType.DeleteItem : RemoveType.RemoveFromProject;

                if (DeleteItemBegin != null)
                    DeleteItemBegin(this, new RemoveItemsEventArgs(xnodes, t));
            }
            else
            {
                if (DeleteItemEnd != null)
                    DeleteItemEnd(this);
            }
        }

        /// <summary>
        /// Wraps the native IDataObject pointer and reads the item paths it carries, resolved
        /// against the solution.
        /// </summary>
        private string[] ExtractItemPaths(IntPtr dataObjectUnk)
        {
            Microsoft.VisualStudio.OLE.Interop.IDataObject dataObject = (Microsoft.VisualStudio.OLE.Interop.IDataObject)Marshal.GetTypedObjectForIUnknown(dataObjectUnk, typeof(Microsoft.VisualStudio.OLE.Interop.IDataObject));
            IVsSolution solution = _services.Solution;

            return DataObjectHelper.ExtractItemPaths(dataObject, solution);
        }

        /// <summary>
        /// Paths are read from the data object only when a Drop handler exists, which also holds
        /// for BeforeDrop, Cut, Copy and Paste.
        /// </summary>
        public void OnDrop(IntPtr target, IntPtr dataObject, uint keyState, uint itemId, bool isBegin)
        {
            if (Drop != null)
            {
                string[] xitems = ExtractItemPaths(dataObject);
                Drop(xitems, keyState, itemId, isBegin);
            }
        }

        public void OnBeforeDrop(IntPtr source, IntPtr dataObject, uint effect)
        {
            if (BeforeDrop != null)
            {
                string[] xitems = ExtractItemPaths(dataObject);
                BeforeDrop(xitems, effect);
            }
        }

        public void OnDropNotify(IntPtr source, bool dropped, uint effects, bool isBegin)
        {
            if (DropNotify != null)
                DropNotify(dropped, effects, isBegin);

        }


        /// <summary>
        /// The item's document moniker comes from IVsProject. Only VSHPROPID_EditLabel maps to a
        /// known property type; every other property id maps to None but is still reported.
        /// </summary>
        public void OnSetProperty(IntPtr hierarchy, uint itemid, int propid, bool isBegin)
        {
            if (SetProperty != null)
            {
                IVsProject project = (IVsProject)Marshal.GetTypedObjectForIUnknown(hierarchy, typeof(IVsProject));
                string mkDocument;
                project.GetMkDocument(itemid, out mkDocument);

                ItemPropertyType propertyType = PropIdToPropertyType(propid);

                SetProperty(mkDocument, itemid, propertyType, isBegin);
            }
        }


        /// <summary>
        /// Commands outside the standard 97 set arrive as CommandType.None but are still reported
        /// to the listener.
        /// </summary>
        public void OnExecCommand(IntPtr hierarchy, uint itemid, Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, bool isBegin)
        {
            if (ExecCommand != null)
            {
                IVsProject project = (IVsProject)Marshal.GetTypedObjectForIUnknown(hierarchy, typeof(IVsProject));
                string mkDocument;
                project.GetMkDocument(itemid, out mkDocument);

                CommandType command = CommandType.None;

                if (pguidCmdGroup == NativeMethods.GUID_VSStandardCommandSet97)
                {
                    command = CommandIdToCommandType(nCmdID);
                }

                ExecCommand(mkDocument, command, nCmdexecopt, isBegin);
            }
        }

        /// <summary>
        /// Like OnExecCommand but without an item, so the document passed on is null.
        /// </summary>
        public void OnExec(IntPtr target, Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, bool isBegin)
        {
            if (ExecCommand != null)
            {
                CommandType command = CommandType.None;

                if (pguidCmdGroup == NativeMethods.GUID_VSStandardCommandSet97)
                {
                    command = CommandIdToCommandType(nCmdID);
                }

                ExecCommand(null, command, nCmdexecopt, isBegin);
            }
        }

        /// <summary>
        /// Recognises six standard commands; any other id maps to None.
        /// </summary>
        private CommandType CommandIdToCommandType(uint nCmdID)
        {
            switch (nCmdID)
            {
                case (uint)VSConstants.VSStd97CmdID.Copy:
                    return CommandType.Copy;
                case (uint)VSConstants.VSStd97CmdID.Cut:
                    return CommandType.Cut;
                case (uint)VSConstants.VSStd97CmdID.Paste:
                    return CommandType.Paste;

                case (uint)VSConstants.VSStd97CmdID.AddNewItem:
                    return CommandType.CreateItem;
                case (uint)VSConstants.VSStd97CmdID.AddExistingItem:
                    return CommandType.AddItems;

                case (uint)VSConstants.VSStd97CmdID.NewFolder:
                    return CommandType.CreateFolder;

                default:
                    break;
            }

            return CommandType.None;
        }

        private ItemPropertyType PropIdToPropertyType(int propid)
        {
            __VSHPROPID prop = (__VSHPROPID)propid;

            if (prop == __VSHPROPID.VSHPROPID_EditLabel)
                return ItemPropertyType.IDC;

            return ItemPropertyType.None;
        }

        public void OnCut(IntPtr dataObject)
        {
            if (Cut != null)
            {
                string[] xitems = ExtractItemPaths(dataObject);
                Cut(xitems);
            }
        }

        public void OnCopy(IntPtr dataObject)
        {
            if (Copy != null)
            {
                string[] xitems = ExtractItemPaths(dataObject);
                Copy(xitems);
            }
        }

        public void OnPaste(IntPtr dataObject, uint effects)
        {
            if (Paste != null)
            {
                string[] xitems = ExtractItemPaths(dataObject);
                Paste(xitems, effects);
            }
        }

        /// <summary>
        /// Location plus name is preferred; when that combined path has no extension it takes the
        /// extension of fileName. For example, location "Src", name "App" and fileName
        /// "template.csproj" give "Src\App.csproj". With either part null, fileName is used as it
        /// is.
        /// </summary>
        public void OnCreateProject(string fileName, string location, string name, uint flags)
        {
            if (CreateProject != null)
            {
                bool fNotInSlnExplr = ((flags & (uint)__VSCREATEPROJFLAGS.CPF_NOTINSLNEXPLR) != 0);

                string path;
                if (location != null && name != null)
                {
                    path = Path.Combine(location, name);
                    if (Path.GetExtension(path) == "")
                        path = Path.ChangeExtension(path, Path.GetExtension(fileName));
                }
                else
                {
                    path = fileName;
                }

                CreateProject(path, fNotInSlnExplr);
            }
        }

        /// <summary>
        /// Only Save As and silent saves are reported; any other save returns before doing any
        /// work. The item and its subtree are gathered as paths, and when the hierarchy isn't a
        /// project the path array stays null and listeners receive null.
        /// </summary>
        public void OnSaveItem(IntPtr hierarchy, uint dwSave, string silentSaveAsName, uint itemid, bool pfCanceled, bool isBegin)
        {
            if (SaveItem != null)
            {
                bool isSaveAs = false;
                switch ((VSSAVEFLAGS)dwSave)
                {
                    case VSSAVEFLAGS.VSSAVE_SaveAs:
                    case VSSAVEFLAGS.VSSAVE_SilentSave:
                        isSaveAs = true;
                        break;
                }

                if (!isSaveAs)
                    return;

                string[] m = null;

                IVsProject p = Marshal.GetTypedObjectForIUnknown(hierarchy,
                    typeof(IVsProject)) as IVsProject;
                if (p != null)
                {
                    List<RemoveItemsEventArgs.Node> nodes = new List<RemoveItemsEventArgs.Node>();

                    IVsHierarchy h = (IVsHierarchy)Marshal.GetTypedObjectForIUnknown(hierarchy, typeof(IVsProject));

                    VsHierachyHelpers.GetProjectTreeInfo(nodes, h, itemid);

                    List<string> items = new List<string>();
                    foreach (var node in nodes)
                    {
                        items.Add(node.Path);
                    }

                    m = items.ToArray();
                }

                SaveItem(m, isSaveAs, pfCanceled, isBegin);
            }
        }

        #endregion

        /// <summary>
        /// Exceptions are logged here because the callback runs later, outside any caller that
        /// could catch them.
        /// </summary>
        private void RescanProjectsIdleCallback()
        {
            try
            {
                _textManager.RescanProjectFilesDirtyFlag();
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        /// <summary>
        /// The defaults are edit allowed and maybe checked out; they stand when no listener exists
        /// or the listener leaves skipOriginal false. Each call schedules the dirty-flag rescan.
        /// With a listener, its result and flags replace the defaults only when it sets
        /// skipOriginal.
        /// </summary>
        public void OnQueryEditFiles(int rgfQueryEdit, int cFiles, string[] rgpszMkDocuments,
            out int pfEditVerdict, out int prgfMoreInfo, out bool skipOriginal)
        {
            pfEditVerdict = (int)VSQueryEditResult.QER_EditOK;
            prgfMoreInfo = (int)VSQueryEditResultFlags.QER_MaybeCheckedout;

            _rescanProjectsIdleCallback.CallOnceOnIdle();

            if (QueryEditFiles != null)
            {
                VSQueryEditResult result = VSQueryEditResult.QER_Unknown;
                VSQueryEditResultFlags flags = VSQueryEditResultFlags.QER_Unknown;
                QueryEditFiles((VSQueryEditFlags)rgfQueryEdit, rgpszMkDocuments, ref result, ref flags, out skipOriginal);
                if (skipOriginal)
                {
                    pfEditVerdict = (int)result;
                    prgfMoreInfo = (int)flags;
                }
            }
            else
                skipOriginal = false;
        }

        public void OnProjectAttachError(int hr)
        {
            Log.Error("PriveLix internal error {0}. Please contact support@vendor.example.", hr);
        }

        #region Open Folder

        public IUIFactory UIFactory { get; }

        public IDpiHelper DpiHelper { get; } = new DpiHelper();

        /// <summary>
        /// A new wrapper is created on every read.
        /// </summary>
        public IImageService ImageService => new ImageService((IVsImageService2)_services.ServiceContainer.GetService(typeof(SVsImageService)));

        /// <summary>
        /// Resolved again on every access; IsWorkspaceOpen and GetWorkspaceFolder treat a null
        /// service as no open workspace.
        /// </summary>
        private Microsoft.VisualStudio.Workspace.VSIntegration.Contracts.IVsFolderWorkspaceService FolderWorkspaceService
        {
            get { return _services.ServiceContainer.GetCompositionService<Microsoft.VisualStudio.Workspace.VSIntegration.Contracts.IVsFolderWorkspaceService>(); }
        }

        public bool IsWorkspaceOpen()
        {
            return FolderWorkspaceService?.CurrentWorkspace != null;
        }

        public string GetWorkspaceFolder()
        {
            return FolderWorkspaceService?.CurrentWorkspace?.Location;
        }

        public void OpenFolder(string folderPath)
        {
            FolderWorkspaceService.OpenWorkspace(folderPath);
        }

        public event WorkspaceNodesAddedEventHandler WorkspaceNodesAdded;
        public event WorkspaceNodesMovedEventHandler WorkspaceNodesMoved;
        public event WorkspaceNodesDeletedEventHandler WorkspaceNodesDeleted;

        // Folder View's node operations (WorkspaceNodeOperationEventSink), handed on as the workspace nodes events.
        internal System.Threading.Tasks.Task OnWorkspaceUINodesCreated(IReadOnlyList<Microsoft.VisualStudio.Workspace.UINodeInfo> nodes)
        {
            // Each UI node becomes a path with a file or directory type, and the event is raised
            // at once; the returned task is already complete, as in the moved and deleted
            // handlers.
            var result = nodes.Select(n => new WorkspaceNodesAddedEventArgs.Node(n.FullPath, GetWorkspaceNodeType(n))).ToArray();
            WorkspaceNodesAdded?.Invoke(this, new WorkspaceNodesAddedEventArgs(result));
            return System.Threading.Tasks.Task.CompletedTask;
        }

        internal System.Threading.Tasks.Task OnWorkspaceUINodesMoved(IReadOnlyList<Microsoft.VisualStudio.Workspace.UINodeInfo> nodes)
        {
            // Moved nodes carry both the new and the old full path.
            var result = nodes.Select(n => new WorkspaceNodesMovedEventArgs.Node(n.FullPath, n.OldFullPath, GetWorkspaceNodeType(n))).ToArray();
            WorkspaceNodesMoved?.Invoke(this, new WorkspaceNodesMovedEventArgs(result));
            return System.Threading.Tasks.Task.CompletedTask;
        }

        internal System.Threading.Tasks.Task OnWorkspaceUINodesDeleted(IReadOnlyList<Microsoft.VisualStudio.Workspace.UINodeInfo> nodes)
        {
            var result = nodes.Select(n => new WorkspaceNodesDeletedEventArgs.Node(n.FullPath, GetWorkspaceNodeType(n))).ToArray();
            WorkspaceNodesDeleted?.Invoke(this, new WorkspaceNodesDeletedEventArgs(result));
            return System.Threading.Tasks.Task.CompletedTask;
        }

        private static WorkspaceNodeType GetWorkspaceNodeType(Microsoft.VisualStudio.Workspace.UINodeInfo node)
        {
            return node.IsFolder ? WorkspaceNodeType.Directory : WorkspaceNodeType.File;
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Teardown order: the text manager first, then the event subscriptions of both partial
        /// files, then the native extender attachment, and last the registered services. The marker
        /// provider is removed under the same capability test that added it.
        /// </summary>
        public void Dispose()
        {
            _textManager.Dispose();

            DisconnectEvents();
            DisconnectDocumentWindowEvents();

            VisualStudioExtender.Instance.DetachAll();

            if (!_vsCapabilities.HasMefBasedQuickDiff)
            {
                // Unregister marker glyphs
                _services.ServiceContainer.RemoveService(typeof(TextMarkerTypeProvider), true);
            }

            _services.ServiceContainer.RemoveService(typeof(SSccProviderService));
        }

        #endregion

        /// <summary>
        /// Runs the command only when QueryStatus reports it enabled, through the same Exec path
        /// that shell commands take, with no input or output VARIANT.
        /// </summary>
        private void ExecEnabledCommand(int cmd)
        {
            CommandStatus status = QueryStatus(cmd).status;
            if (status == CommandStatus.Enabled || status == CommandStatus.Enabled)
            {
                Exec(cmd, IntPtr.Zero, IntPtr.Zero);
            }
        }

        private void OnUiHostSettingsChanged(object sender, EventArgs eventArgs)
        {
            AdjustIconsTheme();
        }


        /// <summary>
        /// A left double click runs the pending changes command; a right click opens the status
        /// context menu at the click's screen position; other events are ignored.
        /// </summary>
        private void OnStatusBarStatusIconClicked(StatusBarIconEvent msg, int x, int y)
        {
            switch (msg)
            {
                case StatusBarIconEvent.LeftDoubleClick:
                    ExecEnabledCommand(Commands.PendingChanges);
                    break;
                case StatusBarIconEvent.RightClick:
                    ShowContextMenu(Commands.StatusBarStatusMenu, x, y);
                    break;
            }
        }

        /// <summary>
        /// Same pattern for the lock icon: a left double click runs the release-lock command and a
        /// right click opens the lock menu.
        /// </summary>
        private void OnStatusBarLockIconClicked(StatusBarIconEvent msg, int x, int y)
        {
            switch (msg)
            {
                case StatusBarIconEvent.LeftDoubleClick:
                    ExecEnabledCommand(Commands.StatusBarReleaseLock);
                    break;
                case StatusBarIconEvent.RightClick:
                    ShowContextMenu(Commands.StatusBarLockMenu, x, y);
                    break;
            }
        }

        /// <summary>
        /// Same pattern for the info icon, with the show-info command and the info menu.
        /// </summary>
        private void OnStatusBarInfoIconClicked(StatusBarIconEvent msg, int x, int y)
        {
            switch (msg)
            {
                case StatusBarIconEvent.LeftDoubleClick:
                    ExecEnabledCommand(Commands.StatusBarShowInfo);
                    break;
                case StatusBarIconEvent.RightClick:
                    ShowContextMenu(Commands.StatusBarInfoMenu, x, y);
                    break;
            }
        }

        /// <summary>
        /// The coordinates are cut to 16 bits because POINTS holds shorts, so values outside the
        /// short range wrap around. The menu is looked up in the extension's command set.
        /// </summary>
        private void ShowContextMenu(int cmd, int x, int y)
        {
            Microsoft.VisualStudio.Shell.Interop.POINTS[] locationPoints = new Microsoft.VisualStudio.Shell.Interop.POINTS[1];
            locationPoints[0].x = (short)x;
            locationPoints[0].y = (short)y;
            Guid groupGuid = Guids.CommandSet;
            _services.UIShell.ShowContextMenu(0, ref groupGuid, cmd, locationPoints, null);
        }

        private void OnPendingChangesPrimaryAction()
        {
            ExecEnabledCommand(Commands.PendingChangesPrimaryAction);
        }

        private void OnPendingChangesSecondaryAction()
        {
            ExecEnabledCommand(Commands.PendingChangesSecondaryAction);
        }

        /// <summary>
        /// Only the pending changes slot is handled; any other GUID returns
        /// OLECMDERR_E_NOTSUPPORTED.
        /// </summary>
        public int CreateToolFromPersistanceSlot(Guid guidPersistanceSlot)
        {
            //this method opens the tool window when required
            if (guidPersistanceSlot == PendingChangesToolWindowControl.PersistanceGuid)
            {
                return _pendingChangesTool.CreateFromPersistanceSlot(guidPersistanceSlot);
            }

            return NativeMethods.OLECMDERR_E_NOTSUPPORTED;
        }


        /// <summary>
        /// Returns the window handle of the page control the listener supplies, with the UI font
        /// applied; zero when nobody listens, the GUID is not one of the two pages or the listener
        /// returns null. Reading Handle creates the native window if it doesn't exist yet.
        /// </summary>
        public IntPtr GetOptionsPage(Guid pageGuid)
        {
            if (RequestOptionPage == null)
                return IntPtr.Zero;

            Control pageControl;
            if (pageGuid == Guids.GeneralPageGuid)
            {
                pageControl = RequestOptionPage(OptionsPageType.General);
            }
            else if (pageGuid == Guids.CodeReviewPageGuid)
            {
                pageControl = RequestOptionPage(OptionsPageType.CodeReview);
            }
            else
            {
                pageControl = null;
            }

            if (pageControl != null)
            {
                pageControl.Font = _uiHost.GetUIFont();
                return pageControl.Handle;
            }

            return IntPtr.Zero;
        }

        #region Capabilities support

        public bool IsMetroUI
        {
            get { return _vsCapabilities.HasMetroUI; }
        }

        public bool HasBrokenDiffReload
        {
            get { return _vsCapabilities.HasBrokenDiffReload; }
        }


        public IInternalDiffService InternalDiffService { get; private set; }

        public IInternalMergeService InternalMergeService { get; private set; }

        //will be not null on VS 11 and higher
        private IPreviewTabService PreviewTabService { get; set; }


        /// <summary>
        /// The Metro UI requires the theme service and throws without it; every other shell gets
        /// the plain UIHost.
        /// </summary>
        AbstractUIHost InitializeUIHost()
        {
            if (IsMetroUI)
            {
                if (_services.MetroUIThemeService == null)
                {
                    throw new Exception("PriveLix internal error: MetroUIThemeService is inaccessible." +
                        "Please contact support@vendor.example.");
                }

                return new MetroUIHost(_services.Shell, _services.UIHostLocale, _services.MetroUIThemeService);
            }
            else
                return new UIHost(_services.Shell, _services.UIHostLocale);
        }



        #endregion

        /// <summary>
        /// Uses the main menu service when the shell offers one; otherwise the menu is opened
        /// through Active Accessibility on the main window handle, found by its caption.
        /// </summary>
        public bool OpenMainMenu()
        {
            if (_vsCapabilities.HasMainMenuService)
            {
                return _services.MainMenuService.OpenMainMenu();
            }
            else
            {
                return ActiveAccessibilityInterop.OpenMainMenu(_mainWindow.Handle, "PriveLix");
            }
        }

        private MainMenuController _mainMenuController;

        /// <summary>
        /// Reading gives false until the property is first set; that first set creates and attaches
        /// the controller, and later sets reuse it.
        /// </summary>
        public bool TopLevelMenuEnabled
        {
            get { return _mainMenuController != null && _mainMenuController.TopLevelMenuEnabled; }
            set
            {
                if (_mainMenuController == null)
                {
                    _mainMenuController = new MainMenuController(_services);
                    _mainMenuController.Attach();
                }
                _mainMenuController.TopLevelMenuEnabled = value;
            }
        }

        #region project membership support

        /// <summary>
        /// Standard and intrinsic documents count as members, external ones as links, and any other
        /// priority defaults to member.
        /// </summary>
        private static ProjectMembership GetProjectMembership(VSDOCUMENTPRIORITY priority)
        {
            switch (priority)
            {
                case VSDOCUMENTPRIORITY.DP_Standard:
                case VSDOCUMENTPRIORITY.DP_Intrinsic:
                    return ProjectMembership.Member;
                case VSDOCUMENTPRIORITY.DP_External:
                    return ProjectMembership.Link;
                default:
                    return ProjectMembership.Member;
            }
        }

        /// <summary>
        /// The solution file itself matches the solution root with MergeReference membership. Every
        /// project except the miscellaneous files project is asked whether it holds the path, and a
        /// hit records the item, whether it is a link, and the membership from its priority. A
        /// project that throws is logged and skipped, so the search goes on, and a file in two
        /// projects gives two matches.
        /// </summary>
        public SolutionItemMatch[] FindSolutionItem(string path)
        {
            IVsSolution solution = _services.Solution;

            ProjectsEnumerator hiererchies = new ProjectsEnumerator(solution);

            List<SolutionItemMatch> result = new List<SolutionItemMatch>();

            if (FileUtils.ArePathsEqual(path, GetSolutionFileName()))
            {
                result.Add(new SolutionItemMatch(HierarchyItem.Root((IVsHierarchy)solution), false, ProjectMembership.MergeReference));
            }

            foreach (IVsHierarchy hierarchy in hiererchies)
            {
                if (VsHierachyHelpers.IsMiscFilesProject(hierarchy, solution))
                    continue;

                IVsProject project = VsHierachyHelpers.TryCastToVsProject(hierarchy);

                if (project != null)
                {
                    try
                    {
                        int found = 0;
                        VSDOCUMENTPRIORITY[] pdwPriority = new VSDOCUMENTPRIORITY[1];
                        uint itemid;
                        int hr = project.IsDocumentInProject(path, out found, pdwPriority, out itemid);
                        NativeMethods.ThrowOnFailure(hr);

                        if (found != 0)
                        {
                            HierarchyItem hierarchyItem = new HierarchyItem(hierarchy, itemid);

                            bool isLink = VsHierachyHelpers.IsLinkFile(hierarchy, itemid);
                            ProjectMembership membership = GetProjectMembership(pdwPriority[0]);

                            result.Add(new SolutionItemMatch(hierarchyItem, isLink, membership));
                        }
                    }
                    catch (Exception e)
                    {
                        Log.ReportException(e);
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Projects whose directory comes back null are left out.
        /// </summary>
        public ProjectDirectoryInfo[] GetSolutionProjectDirectories()
        {
            IVsSolution solution = _services.Solution;

            ProjectsEnumerator hiererchies = new ProjectsEnumerator(solution);

            List<ProjectDirectoryInfo> result = new List<ProjectDirectoryInfo>();

            foreach (IVsHierarchy hierarchy in hiererchies)
            {
                string projectDir = VsHierachyHelpers.GetProjectDir(hierarchy);
                if (projectDir != null)
                {
                    IHierarchyItem projectItem = HierarchyItem.Root(hierarchy);
                    result.Add(new ProjectDirectoryInfo(projectItem, projectDir));
                }
            }

            return result.ToArray();
        }

        #endregion

        #region project events walk support

        /// <summary>
        /// Once BeginProjectWalk has fired, EndProjectWalk fires from the finally block even when
        /// the tree walk throws; the exception still reaches the caller.
        /// </summary>
        private void WalkProject(IVsHierarchy hierarchy)
        {
            // fire start walking event
            if (BeginProjectWalk != null)
            {
                BeginProjectWalk();
            }

            try
            {
                VsHierachyHelpers.WalkProjectTree(hierarchy);
            }
            finally
            {
                // fire end walking event
                if (EndProjectWalk != null)
                {
                    EndProjectWalk();
                }
            }
        }

        #endregion
    }
}

using System;

namespace PriveLix.VS.Interface
{
    public interface IVisualStudio
    {
        ITextManager TextManager { get; }

        IVisualStudioStatusIcons VisualStudioStatusIcons { get; }

        #region Solution & Projects

        bool IsSolutionOpen();
        IWindowFrame GetActiveDocumentFrame();

		int GetActiveDocumentSelectedLine();

        ISolutionExplorer SolutionExplorer { get; }

        // Folder View: the nodes its context menu was opened on.
        IWorkspaceExplorer WorkspaceExplorer { get; }

        IUIContextManager UIContextManager { get; }

        IUIFactory UIFactory { get; }

        IDpiHelper DpiHelper { get; }

        IImageService ImageService { get; }

        /// <summary>
        /// Gets the currently open solution file name, or empty string if no solution is open.
        /// </summary>
        /// <returns></returns>
        string GetSolutionFileName();

        // Folder View: whether a folder (not a solution) is open, and which one.
        bool IsWorkspaceOpen();
        string GetWorkspaceFolder();
        void OpenFolder(string folderPath);
        ProjectInfo[] GetSolutionProjects();
		ProjectDirectoryInfo[] GetSolutionProjectDirectories();

        string GetProjectsDirectory();
        string GetSolutionDTEVariable( string variableName );
        void SetSolutionDTEVariable( string variableName, string value );

        ISolutionPropertyBag SolutionPropertyBag { get; }
        IUserPropertyBag UserPropertyBag { get; }
        Microsoft.Win32.RegistryKey UserRegistryRoot { get; }

        event CommandExecEventHandler CommandExec;
        event CommandQueryStatusEventHandler CommandQueryStatus;
        event CommandQueryTextEventHandler CommandQueryText;

        event QueryAddNodesEventHandler QueryAddNodes;
        event NodesAddedEventHandler NodesAdded;
        event QueryRenameNodesEventHandler QueryRenameNodes;
        event NodesRenamedEventHandler NodesRenamed;
        event QueryRemoveNodesEventHandler QueryRemoveNodes;
        event NodesRemovedEventHandler NodesRemoved;

		event EventHandler SolutionOpened;
        event EventHandler SolutionClosing;
        event EventHandler SolutionClosed;

        event SelectionChangedEventHandler SelectionChanged;
        bool SaveAll();
        bool SaveDocumentIfDirty( string mkDocument );

        IDisposable DisableFileReload();
        /// <summary>
        /// Gets an array of all currently running documents.
        /// </summary>
        /// <returns>String[], the file name of each running document.</returns>
        string[] GetRunningFileDocuments();

        /// <summary>
        /// Gets the file names of all opened projects in the current solution.
        /// </summary>
        /// <returns></returns>
        string[] GetOpenProjectsFileNames();

        /// <summary>
        /// Discard all chanes in DTE and reload the solution from disk.
        /// </summary>
        bool ReloadSolution();
		/// <summary>
		/// Loads the open solution only if it is not loaded.
		/// </summary>
		void EnsureSolutionIsLoaded();
		bool ReloadDocuments(string[] documentFileNames);
        void OpenSolution( string name );

        IWindowFrame OpenDocument( string fileName );
        IWindowFrame OpenDocumentInPreviewTab(string fileName);

        // Document windows and the info bars of the main window (InfoBarStatusSubsystem, LicenseNotificationController,
        // RatingPromptController).
        IDocumentTable DocumentTable { get; }
        IWindowFrame[] GetDocumentWindowFrames();
        event EventHandler<DocumentWindowFrameCreatedEventArgs> DocumentWindowFrameCreated;
        IInfoBarHost GetMainWindowInfoBarHost();
        event EventHandler MainWindowInfoBarHostChanged;
    
        System.Windows.Forms.IWin32Window GetMainWindow();
        void EnableModeless( bool enable );

        void CloseDocuments( string[] documentFileNames );

        #endregion
        void UpdateCommandState();

        event QueryPathStatusEventHandler QueryPathStatus;
        event QueryVirtualStatusEventHandler QueryVirtualStatus;
        event QueryWCStatusEventHandler QueryWCStatus;
        event AddItemEventHandler AddItem;
        event DeleteItemBeginEventHandler DeleteItemBegin;
        event DeleteItemEndEventHandler DeleteItemEnd;
        event ProjectOpenedEventHandler ProjectOpened;
        event CreateProjectEventHandler CreateProject;
        event WalkProjectEventHandler BeginProjectWalk;
        event WalkProjectEventHandler EndProjectWalk;
        event DropEventHandler Drop;
        event BeforeDropEventHandler BeforeDrop;
        event DropNotifyEventHandler DropNotify;
        event SetPropertyHandler SetProperty;
        event ExecCommandHandler ExecCommand;
        event CutCopyEventHandler Cut;
        event CutCopyEventHandler Copy;
        event PasteEventHandler Paste;
        event SaveItemEventHandler SaveItem;
        event QueryEditFilesHandler QueryEditFiles;
        event RequestOptionPageHandler RequestOptionPage;

        void InvalidatePathStatus( string[] paths );
        void InvalidateAllStatuses();

        IPendingChangesWindow PendingChangesWindow { get; }

        void SetStatusText( string text, bool highlight = false );
        void ShowOptionsPage();

        bool IsMetroUI { get; }
		bool HasBrokenDiffReload { get; }
        IInternalDiffService InternalDiffService { get; }
        IInternalMergeService InternalMergeService { get; }
        /// <summary>
        /// Emulates F11 keypress.
        /// </summary>
        /// <returns></returns>
        bool OpenMainMenu();
        /// <summary>
        /// Whether the PriveLix menu also shows in the main menu bar (General options page).
        /// </summary>
        bool TopLevelMenuEnabled { get; set; }
        SolutionItemMatch[] FindSolutionItem( string path );
    }

}

// Stand-in for Visual Studio, the host that loads PriveLix and that does not run on this machine.
// It implements the host interface PriveLix.VS.Interface.IVisualStudio (in VS: PriveLix.VS/src/VisualStudio.cs)
// and the interfaces it hands out over a solution file and its folders on disk: the solution and its projects
// (read from the .sln; a project's items are its <... Include> entries, or every file under its folder for an
// SDK-style project), the Solution Explorer selection (also Folder View's), open documents as text buffers over their files, the active
// document and its caret line, the Output pane (printed to stdout), the Pending Changes window (its rows kept in
// memory), the user and solution property bags (in memory), the VS diff and merge windows (they record the
// files they are asked to show), and the info bars of the main window and of the document windows (kept in lists). It
// raises the events VS raises for what Program.cs is told to do.
// Members no PriveLix caller needs here throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using PriveLix.VS.Interface;

namespace VsHost
{
    public class VisualStudioHost : IVisualStudio
    {
        const string SolutionFolderType = "2150E333-8FDC-42A3-9474-1A3956D46DE8";

        string solutionFile;
        readonly List<ProjectInfo> projects = new List<ProjectInfo>();
        readonly Dictionary<string, string> dteVariables = new Dictionary<string, string>();
        readonly HostTextManager textManager;
        readonly HostSolutionExplorer solutionExplorer;
        readonly Form mainWindow;
        readonly HostUIFactory uiFactory;

        public VisualStudioHost(Form mainWindow)
        {
            this.mainWindow = mainWindow;
            textManager = new HostTextManager(this);
            solutionExplorer = new HostSolutionExplorer(this);
            uiFactory = new HostUIFactory(mainWindow);
        }

        public HostPendingChangesWindow PendingChanges { get; } = new HostPendingChangesWindow();
        public HostDiffService Diff { get; } = new HostDiffService();
        public HostStatusIcons StatusIcons { get; } = new HostStatusIcons();
        public HostTextManager Editor { get { return textManager; } }
        public HostSolutionExplorer Explorer { get { return solutionExplorer; } }
        public string StatusText { get; private set; }

        public ITextManager TextManager { get { return textManager; } }
        public IVisualStudioStatusIcons VisualStudioStatusIcons { get { return StatusIcons; } }
        public ISolutionExplorer SolutionExplorer { get { return solutionExplorer; } }
        public IWorkspaceExplorer WorkspaceExplorer { get { return solutionExplorer; } }
        public IUIContextManager UIContextManager { get; } = new HostUIContextManager();
        public IUIFactory UIFactory { get { return uiFactory; } }
        public IDpiHelper DpiHelper { get; } = new HostDpiHelper();
        public IImageService ImageService { get { throw new NotSupportedException("The Visual Studio image catalog is not here."); } }
        public ISolutionPropertyBag SolutionPropertyBag { get; } = new HostSolutionPropertyBag();
        public IUserPropertyBag UserPropertyBag { get; } = new HostUserPropertyBag();
        public IPendingChangesWindow PendingChangesWindow { get { return PendingChanges; } }
        public IInternalDiffService InternalDiffService { get { return Diff; } }
        public IInternalMergeService InternalMergeService { get { return Diff; } }
        public RegistryKey UserRegistryRoot { get { return Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\VisualStudio\17.0"); } }
        public bool IsMetroUI { get { return false; } }
        public bool HasBrokenDiffReload { get { return false; } }
        public bool TopLevelMenuEnabled { get; set; }

        #region Solution and projects

        public bool IsSolutionOpen() { return solutionFile != null; }

        public string GetSolutionFileName() { return solutionFile; }

        public ProjectInfo[] GetSolutionProjects()
        {
            foreach (ProjectInfo project in projects)
                project.Files = ReadProjectItems(project.ProjectFileName);
            return projects.ToArray();
        }

        public ProjectDirectoryInfo[] GetSolutionProjectDirectories()
        {
            return projects.Select(p => new ProjectDirectoryInfo(new HierarchyItem(p, null), Path.GetDirectoryName(p.ProjectFileName))).ToArray();
        }

        public string[] GetOpenProjectsFileNames() { return projects.Select(p => p.ProjectFileName).ToArray(); }

        public string GetProjectsDirectory() { return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments); }

        public string GetSolutionDTEVariable(string variableName)
        {
            string value;
            return dteVariables.TryGetValue(variableName, out value) ? value : null;
        }

        /// <summary>
        /// Values set here stay in memory only and are never written back to the .sln, so reopening
        /// the solution rereads the ExtensibilityGlobals section from the file; in VS, a global
        /// marked to persist is saved into that section when the solution is saved.
        /// </summary>
        public void SetSolutionDTEVariable(string variableName, string value) { dteVariables[variableName] = value; }

        public SolutionItemMatch[] FindSolutionItem(string path)
        {
            List<SolutionItemMatch> result = new List<SolutionItemMatch>();
            foreach (ProjectInfo project in GetSolutionProjects())
                if (project.Files.Any(f => SamePath(f, path)))
                    result.Add(new SolutionItemMatch(new HierarchyItem(project, Path.GetFullPath(path)), false, ProjectMembership.Standard));
            return result.ToArray();
        }

        /// <summary>Opens a solution as VS does: the projects open (each walked), then the solution is open.</summary>
        public void OpenSolution(string name)
        {
            if (IsSolutionOpen())
                CloseSolution();

            solutionFile = Path.GetFullPath(name);
            string dir = Path.GetDirectoryName(solutionFile);
            bool inGlobals = false;
            foreach (string line in File.ReadAllLines(solutionFile))
            {
                Match m = Regex.Match(line, "^Project\\(\"\\{([^}]+)\\}\"\\)\\s*=\\s*\"[^\"]*\",\\s*\"([^\"]*)\"");
                if (m.Success && !m.Groups[1].Value.Equals(SolutionFolderType, StringComparison.OrdinalIgnoreCase))
                {
                    string projectFile = Path.GetFullPath(Path.Combine(dir, m.Groups[2].Value.Replace('\\', Path.DirectorySeparatorChar)));
                    projects.Add(new ProjectInfo(projectFile, new Guid(m.Groups[1].Value), ReadProjectItems(projectFile)));
                }
                if (line.Contains("GlobalSection(ExtensibilityGlobals)"))
                    inGlobals = true;
                else if (line.Contains("EndGlobalSection"))
                    inGlobals = false;
                else if (inGlobals && line.Contains("="))
                    dteVariables[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            }

            foreach (ProjectInfo project in projects)
            {
                BeginProjectWalk?.Invoke();
                EndProjectWalk?.Invoke();
                ProjectOpened?.Invoke(false, project);
            }
            SolutionOpened?.Invoke(this, EventArgs.Empty);
        }

        public void CloseSolution()
        {
            SolutionClosing?.Invoke(this, EventArgs.Empty);
            textManager.CloseAll();
            solutionFile = null;
            projects.Clear();
            dteVariables.Clear();
            SolutionClosed?.Invoke(this, EventArgs.Empty);
            UserPropertyBag.Clear();
        }

        public bool ReloadSolution()
        {
            string name = solutionFile;
            if (name == null)
                return true;
            CloseSolution();
            if (!File.Exists(name))
                return false;
            OpenSolution(name);
            return true;
        }

        /// <summary>
        /// Does nothing here because OpenSolution reads every project and its items right away,
        /// whereas VS can leave projects unloaded until they are needed.
        /// </summary>
        public void EnsureSolutionIsLoaded() { }

        // VS's Open Folder mode: the host opens solutions only.
        public bool IsWorkspaceOpen() { return false; }
        public string GetWorkspaceFolder() { return null; }
        public void OpenFolder(string folderPath) { throw new NotSupportedException("Open Folder"); }

        /// <summary>
        /// Include values are taken literally, so a wildcard such as *.cs is not expanded as
        /// MSBuild would expand it. Items of other types, and items whose Include is not their
        /// first attribute, are not listed. For an SDK-style project, every file under the folder
        /// counts as an item, except those under bin, obj or .svn.
        /// </summary>
        static string[] ReadProjectItems(string projectFile)
        {
            if (!File.Exists(projectFile))
                return new string[0];
            string dir = Path.GetDirectoryName(projectFile);
            string text = File.ReadAllText(projectFile);
            if (Regex.IsMatch(text, "<Project\\s[^>]*Sdk="))
                return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                    .Where(f => f != projectFile && !Regex.IsMatch(f.Substring(dir.Length), "[\\\\/](bin|obj|\\.svn)[\\\\/]"))
                    .OrderBy(f => f, StringComparer.Ordinal).ToArray();
            return Regex.Matches(text, "<(Compile|None|Content|EmbeddedResource|Page|Resource)\\s+Include=\"([^\"]+)\"")
                .Cast<Match>()
                .Select(m => Path.GetFullPath(Path.Combine(dir, m.Groups[2].Value.Replace('\\', Path.DirectorySeparatorChar))))
                .ToArray();
        }

        internal static bool SamePath(string a, string b)
        {
            return string.Equals(Path.GetFullPath(a).TrimEnd(Path.DirectorySeparatorChar), Path.GetFullPath(b).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
        }

        internal ProjectInfo ProjectOf(string path)
        {
            return projects.FirstOrDefault(p => SamePath(p.ProjectFileName, path) || ReadProjectItems(p.ProjectFileName).Any(f => SamePath(f, path)))
                ?? projects.FirstOrDefault(p => Path.GetFullPath(path).StartsWith(Path.GetDirectoryName(p.ProjectFileName) + Path.DirectorySeparatorChar));
        }

        #endregion

        #region Documents

        public IWindowFrame GetActiveDocumentFrame() { return textManager.ActiveFrame; }

        public int GetActiveDocumentSelectedLine()
        {
            ITextView view = textManager.GetActiveView();
            return view == null ? -1 : textManager.GetCaretPosition(view).Line + 1;
        }

        public IWindowFrame OpenDocument(string fileName) { return textManager.Open(fileName); }

        /// <summary>
        /// The document opens as an ordinary tab that stays open. In VS, a preview tab is reused by
        /// the next preview.
        /// </summary>
        public IWindowFrame OpenDocumentInPreviewTab(string fileName) { return OpenDocument(fileName); }

        public HostDocumentTable Documents { get; } = new HostDocumentTable();
        public IDocumentTable DocumentTable { get { return Documents; } }

        /// <summary>The windows of the open documents.</summary>
        public IWindowFrame[] GetDocumentWindowFrames() { return textManager.Buffers.ToArray<IWindowFrame>(); }

        public event EventHandler<DocumentWindowFrameCreatedEventArgs> DocumentWindowFrameCreated;

        internal void OnDocumentWindowFrameCreated(IWindowFrame frame) { DocumentWindowFrameCreated?.Invoke(this, new DocumentWindowFrameCreatedEventArgs(frame)); }

        /// <summary>The info bars of the main window, which stands from the start.</summary>
        public HostInfoBarHost MainWindowInfoBars { get; } = new HostInfoBarHost();
        public IInfoBarHost GetMainWindowInfoBarHost() { return MainWindowInfoBars; }
#pragma warning disable 67
        public event EventHandler MainWindowInfoBarHostChanged;
#pragma warning restore 67

        public void CloseDocuments(string[] documentFileNames)
        {
            foreach (string name in documentFileNames)
                textManager.Close(name);
        }

        /// <summary>The running documents: the solution, its projects and the open documents.</summary>
        public string[] GetRunningFileDocuments()
        {
            List<string> result = new List<string>();
            if (solutionFile != null)
                result.Add(solutionFile);
            result.AddRange(GetOpenProjectsFileNames());
            result.AddRange(textManager.Buffers.Select(b => b.GetDocumentPath()));
            return result.ToArray();
        }

        public bool ReloadDocuments(string[] documentFileNames)
        {
            foreach (HostTextBuffer buffer in textManager.Buffers)
                if (documentFileNames.Any(f => SamePath(f, buffer.GetDocumentPath())))
                    buffer.Reload();
            return true;
        }

        public bool SaveAll()
        {
            foreach (HostTextBuffer buffer in textManager.Buffers)
                buffer.Save();
            return true;
        }

        public bool SaveDocumentIfDirty(string mkDocument)
        {
            foreach (HostTextBuffer buffer in textManager.Buffers)
                if (SamePath(buffer.GetDocumentPath(), mkDocument))
                    buffer.Save();
            return true;
        }

        public IDisposable DisableFileReload() { return new NoAction(); }

        #endregion

        #region Shell

        public IWin32Window GetMainWindow() { return mainWindow; }

        public void EnableModeless(bool enable) { mainWindow.Enabled = enable; }

        /// <summary>
        /// The text is only stored in StatusText and highlight is ignored, while VS shows the text
        /// in its status bar.
        /// </summary>
        public void SetStatusText(string text, bool highlight) { StatusText = text; }

        public void UpdateCommandState() { }

        public bool OpenMainMenu() { throw new NotSupportedException("The PriveLix main menu is a WPF menu of the VS main window."); }

        /// <summary>
        /// Tools > Options with the PriveLix pages, as VS shows them: the pages come from RequestOptionPage, and OK sends
        /// each page PSN_APPLY in a WM_NOTIFY, as a property sheet does; a page that answers other than PSNRET_NOERROR
        /// keeps the dialog open.
        /// </summary>
        public void ShowOptionsPage()
        {
            using (Form dialog = new Form { Text = "Options", Size = new Size(640, 480), StartPosition = FormStartPosition.CenterParent })
            {
                TabControl tabs = new TabControl { Dock = DockStyle.Fill };
                foreach (OptionsPageType type in new[] { OptionsPageType.General, OptionsPageType.CodeReview })
                {
                    Control page = RequestOptionPage?.Invoke(type);
                    if (page == null)
                        continue;
                    TabPage tab = new TabPage("PriveLix\\" + (type == OptionsPageType.General ? "General" : "Code Review"));
                    page.Dock = DockStyle.Fill;
                    tab.Controls.Add(page);
                    tabs.TabPages.Add(tab);
                }
                Button ok = new Button { Name = "OK", Text = "OK", Dock = DockStyle.Bottom };
                ok.Click += (sender, e) =>
                {
                    if (tabs.TabPages.Cast<TabPage>().All(tab => Apply(tab.Controls[0])))
                        dialog.DialogResult = DialogResult.OK;
                };
                dialog.Controls.Add(tabs);
                dialog.Controls.Add(ok);
                dialog.AcceptButton = ok;
                dialog.ShowDialog(mainWindow);
                foreach (TabPage tab in tabs.TabPages)
                    tab.Controls.Clear();
            }
        }

        static bool Apply(Control page)
        {
            const int WM_NOTIFY = 0x4E, PSN_APPLY = -202;
            IntPtr header = Marshal.AllocHGlobal(IntPtr.Size * 2 + 8);
            try
            {
                // hwndFrom is the page's own window. A real property sheet puts its own window
                // handle there.
                Marshal.WriteIntPtr(header, page.Handle);
                Marshal.WriteIntPtr(header, IntPtr.Size, IntPtr.Zero);
                Marshal.WriteInt32(header, IntPtr.Size * 2, PSN_APPLY);
                Message message = Message.Create(page.Handle, WM_NOTIFY, IntPtr.Zero, header);
                page.WindowTarget.OnMessage(ref message);
                return message.Result == IntPtr.Zero;
            }
            finally
            {
                Marshal.FreeHGlobal(header);
            }
        }

        /// <summary>
        /// Nothing is cached here, because GetPathStatus raises QueryPathStatus on every call. With
        /// no glyphs to redraw, this and InvalidateAllStatuses do nothing, while VS refreshes the
        /// Solution Explorer icons.
        /// </summary>
        public void InvalidatePathStatus(string[] paths) { }

        public void InvalidateAllStatuses() { }

        #endregion

        #region What the user does: Program.cs calls these, and they raise the events VS raises

        /// <summary>Runs a command as VS does: it asks the command's state and runs it only when it is enabled.</summary>
        public object Exec(int commandId, object inParam)
        {
            CommandStatus status = QueryCommandStatus(commandId);
            if (status != CommandStatus.Enabled)
                throw new InvalidOperationException(string.Format("command 0x{0:X} is {1}", commandId,
                    status == CommandStatus.Disabled ? "disabled" : status == CommandStatus.UnSupported ? "not supported" : "hidden"));
            CommandEventArgs args = new CommandEventArgs(commandId, inParam, true);
            CommandExec?.Invoke(this, args);
            return args.OutParam;
        }

        public CommandStatus QueryCommandStatus(int commandId)
        {
            return CommandQueryStatus == null ? CommandStatus.UnSupported : CommandQueryStatus(this, new CommandEventArgs(commandId, null, false)).status;
        }

        public string QueryCommandText(int commandId)
        {
            return CommandQueryText == null ? string.Empty : CommandQueryText(this, new CommandEventArgs(commandId, null, false));
        }

        public void Select(params string[] paths)
        {
            solutionExplorer.Selected = paths.Select(p => Path.GetFullPath(p)).ToArray();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }

        /// <summary>Add Existing Item: the file is in the project folder; VS asks, adds it to the project and tells.</summary>
        public bool ExplorerAdd(string path)
        {
            path = Path.GetFullPath(path);
            bool isDir = Directory.Exists(path);
            QueryAddNodesEventArgs query = new QueryAddNodesEventArgs(new[] { new QueryAddNodesEventArgs.Node(path, isDir) });
            AddItemEvent(true);
            QueryAddNodes?.Invoke(this, query);
            if (query.nodes[0].result)
                NodesAdded?.Invoke(this, new NodesAddedEventArgs(new[] { new NodesAddedEventArgs.Node(path, isDir) }));
            AddItemEvent(false);
            return query.nodes[0].result;
        }

        void AddItemEvent(bool isBegin)
        {
            if (AddItem != null)
                AddItem(this, new AddItemEventArgs(AddType.CloneFile), isBegin);
        }

        /// <summary>Rename in Solution Explorer: VS asks, renames the file on disk, and tells.</summary>
        public bool ExplorerRename(string oldPath, string newPath)
        {
            oldPath = Path.GetFullPath(oldPath);
            newPath = Path.GetFullPath(newPath);
            bool isDir = Directory.Exists(oldPath);
            QueryRenameNodesEventArgs query = new QueryRenameNodesEventArgs(new[] { new QueryRenameNodesEventArgs.Node(oldPath, newPath, isDir) });
            QueryRenameNodes?.Invoke(this, query);
            if (!query.nodes[0].result)
                return false;
            if (isDir)
                Directory.Move(oldPath, newPath);
            else
                File.Move(oldPath, newPath);
            textManager.Renamed(oldPath, newPath);
            NodesRenamed?.Invoke(this, new NodesRenamedEventArgs(new[] { new NodesRenamedEventArgs.Node(oldPath, newPath, isDir) }));
            return true;
        }

        /// <summary>Delete in Solution Explorer: VS starts the delete, asks, deletes the item from disk, tells, and ends the delete.</summary>
        public bool ExplorerRemove(string path)
        {
            path = Path.GetFullPath(path);
            bool isDir = Directory.Exists(path);
            NodeType nodeType = isDir ? NodeType.Directory : NodeType.File;
            DeleteItemBegin?.Invoke(this, new RemoveItemsEventArgs(new[] { new RemoveItemsEventArgs.Node(path, isDir, true) }, RemoveType.DeleteItem));
            QueryRemoveNodesEventArgs query = new QueryRemoveNodesEventArgs(new[] { new QueryRemoveNodesEventArgs.Node(path, nodeType) });
            QueryRemoveNodes?.Invoke(this, query);
            if (query.nodes[0].result)
            {
                textManager.Close(path);
                if (isDir)
                    Directory.Delete(path, true);
                else
                    File.Delete(path);
                NodesRemoved?.Invoke(this, new NodesRemovedEventArgs(new[] { new NodesRemovedEventArgs.Node(path, nodeType) }));
            }
            DeleteItemEnd?.Invoke(this);
            return query.nodes[0].result;
        }

        /// <summary>The editor asks whether a document may be edited (the first keystroke in it).</summary>
        public VSQueryEditResult QueryEdit(string path, out VSQueryEditResultFlags moreInfo)
        {
            VSQueryEditResult verdict = VSQueryEditResult.QER_EditOK;
            moreInfo = VSQueryEditResultFlags.QER_MaybeCheckedout;
            if (QueryEditFiles != null)
            {
                VSQueryEditResult result = VSQueryEditResult.QER_Unknown;
                VSQueryEditResultFlags flags = VSQueryEditResultFlags.QER_Unknown;
                bool skipOriginal;
                QueryEditFiles(VSQueryEditFlags.QEF_AllowInMemoryEdits, new[] { Path.GetFullPath(path) }, ref result, ref flags, out skipOriginal);
                if (skipOriginal)
                {
                    verdict = result;
                    moreInfo = flags;
                }
            }
            return verdict;
        }

        /// <summary>The status icon Solution Explorer shows for a path.</summary>
        public PathStatus GetPathStatus(string path)
        {
            return QueryPathStatus == null ? PathStatus.None : QueryPathStatus(Path.GetFullPath(path));
        }

        #endregion

        #region Events

        public event CommandExecEventHandler CommandExec;
        public event CommandQueryStatusEventHandler CommandQueryStatus;
        public event CommandQueryTextEventHandler CommandQueryText;
        public event QueryAddNodesEventHandler QueryAddNodes;
        public event NodesAddedEventHandler NodesAdded;
        public event QueryRenameNodesEventHandler QueryRenameNodes;
        public event NodesRenamedEventHandler NodesRenamed;
        public event QueryRemoveNodesEventHandler QueryRemoveNodes;
        public event NodesRemovedEventHandler NodesRemoved;
        public event EventHandler SolutionOpened;
        public event EventHandler SolutionClosing;
        public event EventHandler SolutionClosed;
        public event SelectionChangedEventHandler SelectionChanged;
        public event QueryPathStatusEventHandler QueryPathStatus;
        public event QueryVirtualStatusEventHandler QueryVirtualStatus;
        public event QueryWCStatusEventHandler QueryWCStatus;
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

        #endregion
    }

    /// <summary>A Solution Explorer node: a project (path null) or an item of it.</summary>
    public class HierarchyItem : IHierarchyItem
    {
        public readonly ProjectInfo Project;
        public readonly string Path;

        public HierarchyItem(ProjectInfo project, string path) { Project = project; Path = path; }

        public IHierarchyItem GetRoot() { return new HierarchyItem(Project, null); }

        public bool IsRoot() { return Path == null; }
    }

    public class HostSolutionExplorer : ISolutionExplorer, IWorkspaceExplorer
    {
        readonly VisualStudioHost host;

        public HostSolutionExplorer(VisualStudioHost host) { this.host = host; }

        public string[] Selected = new string[0];

        public SolutionExplorerSelection GetSelection() { return new SolutionExplorerSelection(Selected.Select(Info).Where(i => i != null).ToArray()); }

        SelectedItemInfo Info(string path)
        {
            ProjectInfo project = host.ProjectOf(path);
            if (project == null)
                return null;
            if (VisualStudioHost.SamePath(project.ProjectFileName, path))
                return new SelectedItemInfo(path, ItemType.Project, new HierarchyItem(project, null), 0);
            if (Directory.Exists(path))
                return new SelectedItemInfo(path.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar, ItemType.Directory, new HierarchyItem(project, path), 0);
            return new SelectedItemInfo(path, ItemType.File, new HierarchyItem(project, path), 0);
        }

        public ProjectInfo GetSelectedProjectInfo() { return Selected.Length == 0 ? null : host.ProjectOf(Selected[0]); }

        /// <summary>Folder View shows in the Solution Explorer window: its nodes are the same selection, any file or folder on disk.</summary>
        public WorkspaceExplorerNode[] GetSelectedNodes() { return Selected.Select(p => new WorkspaceExplorerNode(p, Directory.Exists(p))).ToArray(); }

        /// <summary>The project's items below a project or folder node, depth first.</summary>
        public SelectedItemInfo[] GetItemChilds(SelectedItemInfo root)
        {
            HierarchyItem item = (HierarchyItem)root.Hierarchy;
            string dir = item.Path ?? System.IO.Path.GetDirectoryName(item.Project.ProjectFileName);
            if (!Directory.Exists(dir))
                return new SelectedItemInfo[0];
            // Only file nodes come back, never folder nodes, whereas a VS project hierarchy also
            // has nodes for its folders.
            return host.GetSolutionProjects().Where(p => p.ProjectFileName == item.Project.ProjectFileName).SelectMany(p => p.Files)
                .Where(f => f.StartsWith(dir + System.IO.Path.DirectorySeparatorChar))
                .Select(f => new SelectedItemInfo(f, ItemType.File, new HierarchyItem(item.Project, f), 0)).ToArray();
        }

        /// <summary>
        /// Nothing comes to front here, while VS shows and focuses the Solution Explorer window.
        /// </summary>
        public void Activate() { }

        public bool SelectItem(IHierarchyItem item)
        {
            HierarchyItem node = (HierarchyItem)item;
            host.Select(node.Path ?? node.Project.ProjectFileName);
            return true;
        }
    }

    /// <summary>The editor: open documents are text buffers over their files, each shown in one view.</summary>
    public class HostTextManager : ITextManager
    {
        readonly VisualStudioHost host;
        readonly List<HostTextBuffer> buffers = new List<HostTextBuffer>();
        HostTextBuffer active;

        public HostTextManager(VisualStudioHost host) { this.host = host; }

        public IEnumerable<HostTextBuffer> Buffers { get { return buffers.ToArray(); } }

        public IWindowFrame ActiveFrame { get { return active; } }

        public HostTextBuffer Find(string path) { return buffers.FirstOrDefault(b => VisualStudioHost.SamePath(b.GetDocumentPath(), path)); }

        public HostTextBuffer Open(string path)
        {
            HostTextBuffer buffer = Find(path);
            if (buffer == null)
            {
                buffer = new HostTextBuffer(this, Path.GetFullPath(path));
                buffers.Add(buffer);
                BufferCreated?.Invoke(buffer);
                ViewCreated?.Invoke(buffer.View);
                host.Documents.OnOpened(buffer);
                host.OnDocumentWindowFrameCreated(buffer);
            }
            active = buffer;
            return buffer;
        }

        public void Close(string path)
        {
            HostTextBuffer buffer = Find(path);
            if (buffer == null)
                return;
            buffers.Remove(buffer);
            if (active == buffer)
                active = buffers.LastOrDefault();
            ViewDestroyed?.Invoke(buffer.View);
            BufferDestroyed?.Invoke(buffer);
            if (buffer.Dirty)
                DocClosedNoSave?.Invoke(buffer.GetDocumentPath());
            host.Documents.OnClosed(buffer);
            buffer.OnWindowClosed();
        }

        public void CloseAll()
        {
            foreach (HostTextBuffer buffer in Buffers)
                Close(buffer.GetDocumentPath());
        }

        internal void Renamed(string oldPath, string newPath)
        {
            HostTextBuffer buffer = Find(oldPath);
            if (buffer != null)
            {
                buffer.Path = newPath;
                host.Documents.OnRenamed(buffer);
            }
        }

        internal void OnChanged(HostTextBuffer buffer, int startLine, int stopLine) { BufferChanged?.Invoke(buffer, startLine, stopLine); }

        internal void OnDirtyChanged(HostTextBuffer buffer)
        {
            DocDirtyChanged?.Invoke(buffer.GetDocumentPath(), buffer.Dirty);
            host.Documents.OnDirtyChanged(buffer);
        }

        internal void OnSaved(HostTextBuffer buffer) { host.Documents.OnSaved(buffer); }

        public ITextBuffer[] GetBuffers() { return buffers.ToArray(); }
        /// <summary>
        /// Gives 0 for every marker type instead of the color VS has for it.
        /// </summary>
        public int GetMarkerColor(MarkerType markerType) { return 0; }
        public ITextBuffer GetBufferForView(ITextView textView) { return (HostTextBuffer)textView.Internal; }
        public Guid GetKeyBindings(ITextView textView) { return Guid.Empty; }
        public ITextView GetActiveView() { return active == null ? null : active.View; }
        /// <summary>
        /// The column is always 0 because only the caret line is tracked, while VS reports the
        /// caret's real column.
        /// </summary>
        public TextPosition GetCaretPosition(ITextView textView) { return new TextPosition(((HostTextBuffer)textView.Internal).CaretLine, 0); }

        /// <summary>
        /// Both ends are the caret position, so the selection is always empty. In VS, the user's
        /// actual selection is returned.
        /// </summary>
        public void GetSelection(ITextView textView, out TextPosition startSel, out TextPosition stopSel)
        {
            startSel = GetCaretPosition(textView);
            stopSel = GetCaretPosition(textView);
        }

        /// <summary>
        /// Reports every line of the document as visible, while VS gives only the lines on screen.
        /// </summary>
        public void GetVisibleLines(ITextView textView, out int startLine, out int endLine)
        {
            startLine = 0;
            endLine = ((HostTextBuffer)textView.Internal).GetLineCount() - 1;
        }

        /// <summary>
        /// Nothing scrolls here, while VS scrolls the view so the lines show.
        /// </summary>
        public void EnsureLinesVisible(ITextView textView, int startLine, int endLine) { }
        public void ActivateView(ITextView textView) { active = (HostTextBuffer)textView.Internal; }
        public int[] MarkerTypesMapping { get { return Enum.GetValues(typeof(MarkerType)).Cast<int>().ToArray(); } }
        /// <summary>
        /// Only the line is kept and the column is dropped. In VS, the caret moves to both.
        /// </summary>
        public void NavigateToLineAndColumn(ITextView textView, int line, int column) { ((HostTextBuffer)textView.Internal).CaretLine = line; }
        public bool IsOverviewMarginEnabled { get; set; }

        public event ViewEventHandler ViewCreated;
        public event ViewEventHandler ViewDestroyed;
        public event BufferEventHandler BufferCreated;
        public event BufferEventHandler BufferDestroyed;
        public event BufferChangedEventHandler BufferChanged;
        public event DocDirtyChangedEventHandler DocDirtyChanged;
        public event DocClosedNoSaveEventHandler DocClosedNoSave;
    }

    /// <summary>
    /// An open document: its text (read from its file), its one view with the caret line, the quick diff markers the
    /// program sets on it, and the window frame it is shown in. Lines are as the VS editor counts them: the text after
    /// the last line break is a line of its own.
    /// </summary>
    public class HostTextBuffer : ITextBuffer, ILockedTextBuffer, IWindowFrame, ICompoundAction
    {
        readonly HostTextManager manager;
        Encoding encoding;
        int version;
        readonly System.Runtime.CompilerServices.StrongBox<LineSpan> editedArea = new System.Runtime.CompilerServices.StrongBox<LineSpan>();

        public HostTextBuffer(HostTextManager manager, string path)
        {
            this.manager = manager;
            Path = path;
            View = new HostTextView(this);
            Reload();
        }

        public string Path { get; internal set; }
        public string Text { get; private set; }
        public bool Dirty { get; private set; }
        public int CaretLine { get; set; }
        public Marker[] Markers { get; private set; } = new Marker[0];
        public HostTextView View { get; }

        public void Reload()
        {
            byte[] bytes = File.ReadAllBytes(Path);
            using (StreamReader reader = new StreamReader(new MemoryStream(bytes), new UTF8Encoding(false), true))
            {
                Text = reader.ReadToEnd();
                encoding = reader.CurrentEncoding;
            }
            version++;
            SetDirty(false);
        }

        public void Save()
        {
            if (!Dirty)
                return;
            File.WriteAllText(Path, Text, encoding);
            SetDirty(false);
            manager.OnSaved(this);
        }

        void SetDirty(bool dirty)
        {
            if (Dirty == dirty)
                return;
            Dirty = dirty;
            manager.OnDirtyChanged(this);
        }

        static readonly Regex LineBreak = new Regex("\r\n|\r|\n|\u2028|\u2029");

        int Offset(int line, int pos)
        {
            int offset = 0;
            for (int i = 0; i < line; i++)
            {
                Match m = LineBreak.Match(Text, offset);
                offset = m.Index + m.Length;
            }
            return offset + pos;
        }

        // ITextBuffer
        public ITextView[] GetViews() { return new ITextView[] { View }; }
        public ILockedTextBuffer GetReadLock() { return this; }
        /// <summary>Hides VS's own track-changes margin, which this editor does not draw; the change events go on.</summary>
        public void SuppressTrackChanges(bool suppress) { }
        public ITextDocument Document { get { return new LockedTextBufferDocument(this); } }
        public ITextBufferSnapshot GetCurrentSnapshot() { return new LockedTextBufferSnapshot(this, version, editedArea); }

        // ILockedTextBuffer
        public void Dispose() { }
        public int GetLineCount() { return LineBreak.Matches(Text).Count + 1; }
        public int GetLineLength(int line) { EolType eol; return GetLine(line, out eol).Length; }

        public string GetLine(int line, out EolType eolType)
        {
            int start = Offset(line, 0);
            Match m = LineBreak.Match(Text, start);
            if (!m.Success)
            {
                eolType = EolType.EOF;
                return Text.Substring(start);
            }
            eolType = m.Value == "\r\n" ? EolType.CRLF : m.Value == "\r" ? EolType.CR : m.Value == "\n" ? EolType.LF : m.Value == "\u2028" ? EolType.UNI_LINESEP : EolType.UNI_PARASEP;
            return Text.Substring(start, m.Index - start);
        }

        public string GetDocumentPath() { return Path; }
        public Encoding GetEncoding() { return encoding; }
        public Guid GetLangServiceID() { return Guid.Empty; }
        /// <summary>
        /// Edits made inside the compound action are not grouped into one undo unit as VS does,
        /// since this editor keeps no undo history.
        /// </summary>
        public ICompoundAction OpenCompoundAction(string name) { return this; }
        public void Close() { }
        public bool IsDiskFile() { return true; }
        public void SetMarkers(Marker[] markers) { Markers = markers; }
        public void SetIncrementalMarkers(Marker[] markers) { Markers = markers; }
        /// <summary>
        /// Always allows the edit, even for a file that is read-only on disk, whereas the VS editor
        /// can refuse changes to a read-only buffer.
        /// </summary>
        public bool CanReplaceLines(int startLine, int startPos, int stopLine, int stopPos, int newLen) { return true; }

        public void ReplaceTextLines(int startLine, int startPos, int stopLine, int stopPos, string origText)
        {
            int start = Offset(startLine, startPos);
            Text = Text.Substring(0, start) + origText + Text.Substring(Offset(stopLine, stopPos));
            version++;
            SetDirty(true);
            manager.OnChanged(this, startLine, startLine + LineBreak.Matches(origText).Count);
        }

        /// <summary>Typing in the editor: the lines from startLine to stopLine (exclusive) become the given text.</summary>
        public void ReplaceLines(int startLine, int stopLine, string text)
        {
            ReplaceTextLines(startLine, 0, stopLine, 0, text);
        }

        // IWindowFrame: every open document is on screen; its info bars are kept in a list.
        public string GetDocumentName() { return Path; }
        public ITextView GetPrimaryView() { return View; }
        public ITextView GetLastActiveView() { return View; }
        public bool IsOnScreen() { return true; }
        public bool IsDiffWindow() { return false; }
        public bool IsMergeWindow() { return false; }
        public HostInfoBarHost InfoBars { get; } = new HostInfoBarHost();
        public IInfoBarHost GetInfoBarHost() { return InfoBars; }
        public IHierarchyItemInfo GetHierarchyItemInfo() { return null; }
        readonly HostWindowFrameEvents frameEvents = new HostWindowFrameEvents();
        public IDisposable Subscribe(IWindowFrameEvents events) { return frameEvents.Subscribe(events); }
        internal void OnWindowClosed() { frameEvents.OnClose(); }
    }

    /// <summary>The subscribers to a window frame's notifications.</summary>
    public class HostWindowFrameEvents
    {
        readonly List<IWindowFrameEvents> subscribers = new List<IWindowFrameEvents>();

        public IDisposable Subscribe(IWindowFrameEvents events)
        {
            subscribers.Add(events);
            return new Unsubscribe(() => subscribers.Remove(events));
        }

        public void OnClose()
        {
            foreach (IWindowFrameEvents events in subscribers.ToArray())
                events.OnClose();
        }

        class Unsubscribe : IDisposable
        {
            Action action;
            public Unsubscribe(Action action) { this.action = action; }
            public void Dispose() { action?.Invoke(); action = null; }
        }
    }

    /// <summary>The running document table's events for the open documents; a document's cookie is its number.</summary>
    public class HostDocumentTable : IDocumentTable
    {
        readonly Dictionary<HostTextBuffer, uint> cookies = new Dictionary<HostTextBuffer, uint>();
        uint nextCookie = 1;

        internal void OnOpened(HostTextBuffer buffer)
        {
            cookies[buffer] = nextCookie++;
            FileDocumentOpened?.Invoke(buffer.GetDocumentPath());
        }

        internal void OnRenamed(HostTextBuffer buffer) { MkDocumentChanged?.Invoke(cookies[buffer]); }
        internal void OnDirtyChanged(HostTextBuffer buffer) { DocDirtyChanged?.Invoke(buffer.GetDocumentPath(), buffer.Dirty); }
        internal void OnSaved(HostTextBuffer buffer) { DocSaved?.Invoke(buffer.GetDocumentPath()); }

        internal void OnClosed(HostTextBuffer buffer)
        {
            cookies.Remove(buffer);
            DocClosed?.Invoke(buffer.GetDocumentPath());
        }

        public void ConnectEvents() { }
        public void DisconnectEvents() { }

        public event FileDocumentOpenedEventHandler FileDocumentOpened;
        public event DocumentAttributeChangedEventHandler MkDocumentChanged;
#pragma warning disable 67
        public event DocumentAttributeChangedEventHandler DocumentHierarchyIdentityChanged;
#pragma warning restore 67
        public event DocDirtyChangedEventHandler DocDirtyChanged;
        public event DocSavedEventHandler DocSaved;
        public event DocClosedEventHandler DocClosed;
    }

    /// <summary>The info bars a window shows, in the order they were added; the user clicks an action or closes one.</summary>
    public class HostInfoBarHost : IInfoBarHost
    {
        public readonly List<HostInfoBar> InfoBars = new List<HostInfoBar>();

        HostInfoBar Add(string text)
        {
            HostInfoBar infoBar = new HostInfoBar(this, text);
            InfoBars.Add(infoBar);
            return infoBar;
        }

        public IInfoBar AddLicenseNotificationInfoBar(VsIcon icon, string text, string actionLink) { return Add(text); }
        public IInfoBar AddConflictInfoBar(ConflictInfoBarKind kind, string fileName) { return Add(kind + ": " + fileName); }
        public IInfoBar AddRatingPromptInfoBar() { return Add("Rating prompt"); }
        public IInfoBar AddQuickDiffErrorInfoBar(string text) { return Add(text); }
    }

    public class HostInfoBar : IInfoBar
    {
        readonly HostInfoBarHost host;

        public HostInfoBar(HostInfoBarHost host, string text) { this.host = host; Text = text; }

        public string Text { get; }

        public event EventHandler<InfoBarActionItemClickedEventArgs> ActionItemClicked;
        public event EventHandler Closed;

        public void Click(object actionContext) { ActionItemClicked?.Invoke(this, new InfoBarActionItemClickedEventArgs(actionContext)); }

        /// <summary>The user closes the bar with its close button.</summary>
        public void Close()
        {
            host.InfoBars.Remove(this);
            Closed?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose() { host.InfoBars.Remove(this); }
    }

    public class HostTextView : ITextView
    {
        public HostTextView(HostTextBuffer buffer) { Internal = buffer; }
        public object Internal { get; }
    }

    /// <summary>The Pending Changes tool window: the rows the program shows, and the rows the user selects.</summary>
    public class HostPendingChangesWindow : IPendingChangesWindow
    {
        public IPendingChangesItem[] Items = new IPendingChangesItem[0];
        int[] selected = new int[0];
        int focused = -1;

        public void SetStatusImages(ImageList imageList) { }
        public void SetItemImages(ImageList imageList) { }

        public void Update(IEnumerable<IPendingChangesItem> newItems, int[] newSelectedIndices, int newFocusIndex)
        {
            Items = newItems.ToArray();
            selected = newSelectedIndices ?? new int[0];
            focused = newFocusIndex;
        }

        public void SelectItem(int index)
        {
            selected = new[] { index };
            focused = index;
        }

        /// <summary>The user clicks the row of a path.</summary>
        public void Select(string path)
        {
            int index = Array.FindIndex(Items, i => VisualStudioHost.SamePath(i.FullPath, path));
            if (index < 0)
                throw new ArgumentException("Pending Changes shows no row for " + path);
            SelectItem(index);
        }

        public int[] GetSelectedIndices() { return selected; }
        public int GetFocusedIndex() { return focused; }
        public int GetCurrentIndex() { return focused; }

        /// <summary>The window comes to front: it is printed.</summary>
        public void Activate()
        {
            Console.WriteLine("[Pending Changes]");
            foreach (IPendingChangesItem item in Items)
                Console.WriteLine("  " + item.Title + "  " + item.FullPath);
        }

        public event PendingChangesGoToQueryStatusHandler PendingChangesGoToQueryStatus;
        public event MethodInvoker PendingChangesGoToPreviousExec;
        public event MethodInvoker PendingChangesGoToNextExec;
        public event EventHandler PendingChangesCopy;
    }

    /// <summary>The VS diff and merge windows: each records and prints the files it is asked to show.</summary>
    public class HostDiffService : IInternalDiffService, IInternalMergeService
    {
        public readonly List<HostDiffWindow> DiffWindows = new List<HostDiffWindow>();
        public readonly List<HostMergeWindow> MergeWindows = new List<HostMergeWindow>();

        public IDiffWindow OpenDiffWindow(string basePath, string filePath, string caption, string tooltip, bool isFileReadOnly)
        {
            Console.WriteLine("[Diff window] {0}: {1} -> {2}", caption, basePath, filePath);
            HostDiffWindow window = new HostDiffWindow(basePath, filePath);
            DiffWindows.Add(window);
            return window;
        }

        public IMergeWindow OpenMergeWindow(MergeWindowParams windowParams)
        {
            Console.WriteLine("[Merge window] {0}: base {1}, theirs {2}, mine {3}", windowParams.MergedPath, windowParams.BasePath, windowParams.TheirsPath, windowParams.MinePath);
            HostMergeWindow window = new HostMergeWindow(windowParams);
            MergeWindows.Add(window);
            return window;
        }
    }

    public class HostDiffWindow : IDiffWindow, IWindowFrame
    {
        public readonly string BasePath, FilePath;

        public HostDiffWindow(string basePath, string filePath) { BasePath = basePath; FilePath = filePath; }

        public event DiffWindowClosedDelegate Closed;
        public event DiffWindowClosedDelegate DiffChanged;
        public bool IsDiffInitialized { get { return true; } }
        public void Activate() { }
        public IWindowFrame GetWindowFrame() { return this; }
        public void SetViewState(int firstVisibleLine, int lastVisibleLine, TextPosition caretPosition) { }
        public void SuppressViewSynchronization() { }
        public void UnsuppressViewSynchronization() { }
        /// <summary>
        /// False reports that there is no further difference, so callers never move through a diff
        /// here, while VS moves the caret to the next or previous change.
        /// </summary>
        public bool GoToNextDifference() { return false; }
        public bool GoToPreviousDifference() { return false; }
        public string GetDocumentName() { return FilePath; }
        public ITextView GetPrimaryView() { return null; }
        public ITextView GetLastActiveView() { return null; }
        public bool IsOnScreen() { return true; }
        public bool IsDiffWindow() { return true; }
        public bool IsMergeWindow() { return false; }
        public HostInfoBarHost InfoBars { get; } = new HostInfoBarHost();
        public IInfoBarHost GetInfoBarHost() { return InfoBars; }
        public IHierarchyItemInfo GetHierarchyItemInfo() { return null; }
        readonly HostWindowFrameEvents frameEvents = new HostWindowFrameEvents();
        public IDisposable Subscribe(IWindowFrameEvents events) { return frameEvents.Subscribe(events); }

        public void Close()
        {
            Closed?.Invoke(this);
            frameEvents.OnClose();
        }
    }

    public class HostMergeWindow : IMergeWindow
    {
        public readonly MergeWindowParams Params;
        public string Caption;

        public HostMergeWindow(MergeWindowParams windowParams) { Params = windowParams; }

        public void SetCaption(string caption) { Caption = caption; }
        public void Activate() { }
        public void Close() { Closed?.Invoke(this, false); }

        /// <summary>The user accepts the merged file (as it stands on disk) or closes the window without accepting.</summary>
        public void Finish(bool accept) { Closed?.Invoke(this, accept); }

        public event MergeWindowClosedDelegate Closed;
    }

    /// <summary>The status bar icons of VS: the last state the program set.</summary>
    public class HostStatusIcons : IVisualStudioStatusIcons
    {
        public PathStatus StatusIcon;
        public int LockCount;
        public bool InfoIcon;

        public void SetStatusBarStatusIcon(PathStatus status) { StatusIcon = status; }
        public void SetStatusBarLockIcon(int lockCount) { LockCount = lockCount; }
        public void SetStatusBarInfoIcon(bool show) { InfoIcon = show; }
        public void SetHighContrastIcons(bool highContrast) { }
        public void ConnectStatusIcons() { }
        public void DisconnectStatusIcons() { }
        public Icon[] GetSolutionExplorerIcons(bool highContrast) { throw new NotSupportedException(); }
    }

    /// <summary>
    /// The views VS makes for the newer code (PriveLix.VS/src/UIFactory.cs) are WPF, which does not run here; its
    /// message boxes show as WinForms message boxes.
    /// </summary>
    public class HostUIFactory : IUIFactory
    {
        readonly IWin32Window owner;

        public HostUIFactory(IWin32Window owner) { this.owner = owner; }

        public MessageBoxConstants.Result ShowMessageBox(string text, MessageBoxConstants.Image image = MessageBoxConstants.Image.Information,
            MessageBoxConstants.Button button = MessageBoxConstants.Button.OK, MessageBoxConstants.Result defaultResult = MessageBoxConstants.Result.None)
        {
            MessageBoxButtons buttons = button == MessageBoxConstants.Button.OKCancel ? MessageBoxButtons.OKCancel
                : button == MessageBoxConstants.Button.YesNoCancel ? MessageBoxButtons.YesNoCancel
                : button == MessageBoxConstants.Button.YesNo ? MessageBoxButtons.YesNo : MessageBoxButtons.OK;
            MessageBoxIcon icon = image == MessageBoxConstants.Image.Critical || image == MessageBoxConstants.Image.Error ? MessageBoxIcon.Error
                : image == MessageBoxConstants.Image.Question ? MessageBoxIcon.Question
                : image == MessageBoxConstants.Image.Warning ? MessageBoxIcon.Warning : MessageBoxIcon.Information;
            switch (MessageBox.Show(owner, text, "PriveLix", buttons, icon))
            {
                case DialogResult.OK: return MessageBoxConstants.Result.OK;
                case DialogResult.Cancel: return MessageBoxConstants.Result.Cancel;
                case DialogResult.Yes: return MessageBoxConstants.Result.Yes;
                case DialogResult.No: return MessageBoxConstants.Result.No;
                default: return MessageBoxConstants.Result.None;
            }
        }

        public void ShowEnhancedMessageBox(string message, VsIcon icon, string linkHref) { ShowMessageBox(message + "\n" + linkHref); }

        static NotSupportedException Wpf() { return new NotSupportedException("WPF views do not run here."); }

        public IQuickCommitView CreateQuickCommitView(IQuickCommitViewModel viewModel, string documentPath, ITextView textView, string leftContents, string rightContents) { throw Wpf(); }
        public IDialogView CreatePromptCredentialsView(IPromptCredentialsViewModel viewModel) { throw Wpf(); }
        public IDialogView CreateSSLServerTrustView(ISSLServerTrustViewModel viewModel) { throw Wpf(); }
        public IDialogView CreateConfigureWcRootView(IConfigureWcRootViewModel viewModel) { throw Wpf(); }
        public IDialogView CreateAboutView(IAboutViewModel viewModel) { throw Wpf(); }
        public IDialogView CreateLicenseInformationView(ILicenseInformationViewModel viewModel) { throw Wpf(); }
        public IDialogView CreateEnterLicenseView(IEnterLicenseViewModel viewModel) { throw Wpf(); }
        public IDialogView CreateSwitchView(ISwitchViewModel viewModel) { throw Wpf(); }
        public IDialogView CreateWcConflictView(IWcConflictViewModel viewModel) { throw Wpf(); }
        public IOperationStatusView CreateOperationStatusView(IOperationStatusViewModel viewModel) { throw Wpf(); }
        // The Get Solution wizard and the solution list: whoever drives the host (a test) may act the user's part at them.
        public Func<IGetSolutionContentViewModel, IDialogView> GetSolutionView;
        public Func<ISelectSolutionViewModel, IDialogView> SelectSolutionView;
        public IDialogView CreateGetSolutionView(IGetSolutionContentViewModel viewModel) { if (GetSolutionView == null) throw Wpf(); return GetSolutionView(viewModel); }
        public IDialogView CreateSelectSolutionView(ISelectSolutionViewModel viewModel) { if (SelectSolutionView == null) throw Wpf(); return SelectSolutionView(viewModel); }
        public void ShowOutdatedLicenseMessageBox(string linkHref) { throw Wpf(); }
        /// <summary>
        /// Custom buttons and the suppress option are not shown. The user's choice is not carried
        /// back: a default ThemedMessageBoxResult is returned whichever button is clicked, while VS
        /// reports the button pressed.
        /// </summary>
        public ThemedMessageBoxResult ShowThemedMessageBox(IntPtr parentWindow, string mainInstruction, string text, ThemedMessageBoxConstants.Icon icon,
            ThemedMessageBoxConstants.CommonButton commonButtons, ThemedMessageBoxButton[] customButtons = null, bool useLinks = false, bool canBeSuppressed = false)
        {
            ShowMessageBox(mainInstruction + "\n" + text);
            return new ThemedMessageBoxResult();
        }
    }

    public class HostUIContextManager : IUIContextManager
    {
        public readonly HashSet<UIContext> Active = new HashSet<UIContext>();

        public void SetUIContext(UIContext ctx, bool active)
        {
            if (active)
                Active.Add(ctx);
            else
                Active.Remove(ctx);
        }
    }

    /// <summary>Solution properties (in VS kept in the .sln); here in memory.</summary>
    public class HostSolutionPropertyBag : ISolutionPropertyBag
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string GetVariable(string prop) { string value; return values.TryGetValue(prop, out value) ? value : null; }
        public void SetVariable(string prop, string value) { values[prop] = value; }
    }

    /// <summary>User options of the solution (in VS kept in the .suo); here in memory, cleared when the solution closes.</summary>
    public class HostUserPropertyBag : IUserPropertyBag
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public object GetVariable(string prop) { object value; return values.TryGetValue(prop, out value) ? value : null; }
        public void SetVariable(string prop, object value) { values[prop] = value; }
        public void Clear() { values.Clear(); }
    }

    /// <summary>The PriveLix pane of the Output window, printed to stdout.</summary>
    public class OutputPane : IOutputWindow
    {
        public readonly StringBuilder Text = new StringBuilder();

        public void Clear() { Text.Clear(); }

        public void Write(string text)
        {
            Text.Append(text);
            Console.Write(text);
        }

        public void Activate(bool activatePane, ActivateWindow activateWindow) { }
    }

    /// <summary>DPI awareness scopes (in VS DpiAwareness.EnterDpiScope); Mono's WinForms on X11 has no thread DPI awareness to set.</summary>
    public class HostDpiHelper : IDpiHelper
    {
        public IDisposable EnterDpiScope(DpiAwarenessMode awarenessMode) { return new NoAction(); }
    }

    class NoAction : IDisposable
    {
        public void Dispose() { }
    }
}

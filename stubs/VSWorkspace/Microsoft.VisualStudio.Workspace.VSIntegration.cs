// Stands in for Microsoft.VisualStudio.Workspace.VSIntegration 16.3.43 (Open Folder integration), which does not
// restore here (its dependency Microsoft.VisualStudio.Workspace.Extensions is not served): only the members that
// PriveLix.VS calls. In Visual Studio, Folder View hands out and calls these through MEF. Compiled into PriveLix.VS.
using System;
using System.Collections.Generic;

namespace Microsoft.VisualStudio.Workspace.VSIntegration { }

namespace Microsoft.VisualStudio.Workspace.VSIntegration.Contracts
{
    /// <summary>The folder (workspace) open in Visual Studio, and opening another one.</summary>
    public interface IVsFolderWorkspaceService
    {
        IWorkspace CurrentWorkspace { get; }
        void OpenWorkspace(string folderPath);
    }
}

namespace Microsoft.VisualStudio.Workspace.VSIntegration.UI
{
    /// <summary>A node of Folder View.</summary>
    public abstract class WorkspaceVisualNodeBase
    {
    }

    public interface IFileNode
    {
        string FullPath { get; }
    }

    public interface IFolderNode
    {
        string FullPath { get; }
    }

    public interface IChildrenSource
    {
    }

    /// <summary>Handles Folder View commands on the selected nodes.</summary>
    public interface IWorkspaceCommandHandler
    {
        int Priority { get; }
        bool IgnoreOnMultiselect { get; }
        bool QueryStatus(List<WorkspaceVisualNodeBase> selection, Guid pguidCmdGroup, uint nCmdID, ref uint cmdf, ref string customTitle);
        int Exec(List<WorkspaceVisualNodeBase> selection, Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut);
    }

    /// <summary>Adds children and command handlers to Folder View nodes.</summary>
    public interface INodeExtender
    {
        IChildrenSource ProvideChildren(WorkspaceVisualNodeBase parentNode);
        IWorkspaceCommandHandler ProvideCommandHandler(WorkspaceVisualNodeBase parentNode);
    }
}

namespace Microsoft.VisualStudio.Workspace
{
    /// <summary>
    /// The workspace service through which Folder View tells of nodes the user created, moved (renamed) or deleted
    /// in its UI (asked for with IWorkspace.GetService).
    /// </summary>
    public interface IUINodeOperationEventService
    {
        event Microsoft.VisualStudio.Threading.AsyncEventHandler<UINodesCreatedEventArgs> UINodesCreated;
        event Microsoft.VisualStudio.Threading.AsyncEventHandler<UINodesMovedEventArgs> UINodesMoved;
        event Microsoft.VisualStudio.Threading.AsyncEventHandler<UINodesDeletedEventArgs> UINodesDeleted;
    }

    /// <summary>A file or folder node of Folder View that an operation touched; OldFullPath is set for a move.</summary>
    public sealed class UINodeInfo
    {
        public UINodeInfo(string fullPath, bool isFolder, string oldFullPath = null)
        {
            FullPath = fullPath;
            IsFolder = isFolder;
            OldFullPath = oldFullPath;
        }

        public string FullPath { get; }
        public bool IsFolder { get; }
        public string OldFullPath { get; }
    }

    public sealed class UINodesCreatedEventArgs : EventArgs
    {
        public UINodesCreatedEventArgs(IReadOnlyList<UINodeInfo> createdUINodes) { CreatedUINodes = createdUINodes; }
        public IReadOnlyList<UINodeInfo> CreatedUINodes { get; }
    }

    public sealed class UINodesMovedEventArgs : EventArgs
    {
        public UINodesMovedEventArgs(IReadOnlyList<UINodeInfo> movedUINodes) { MovedUINodes = movedUINodes; }
        public IReadOnlyList<UINodeInfo> MovedUINodes { get; }
    }

    public sealed class UINodesDeletedEventArgs : EventArgs
    {
        public UINodesDeletedEventArgs(IReadOnlyList<UINodeInfo> deletedUINodes) { DeletedUINodes = deletedUINodes; }
        public IReadOnlyList<UINodeInfo> DeletedUINodes { get; }
    }
}

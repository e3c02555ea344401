/*
 * Receives file-operation messages, lets a working-copy recorder report disk-level creations and
 * deletions, and then routes the message by its runtime type to one abstract Log method per
 * message kind. Subclasses supply all of the actual logging, and this base class only sequences
 * and routes the calls. The recorder is created on the first message and reused afterwards, so its
 * four event subscriptions are made once. Any exception raised while recording or dispatching is
 * caught in ProcessMessage and reported instead of propagating. GetWcRootRelativePath lets
 * subclasses express paths relative to the working-copy root that contains them.
 */
#region Using Directives

using System;
using System.Globalization;
using PriveLix.VS.Interface;

#endregion

namespace PriveLix.Core;

public abstract class AbstractFileOpLogger : IFileOperationsController
{
    /// <summary>
    /// The root control is shared by the lazily created recorder and by GetWcRootRelativePath.
    /// </summary>
    protected AbstractFileOpLogger(IWcRootControl wcRootControl)
    {
        this.wcRootControl = wcRootControl;
    }

    /// <summary>
    /// This is the public entry point. Exceptions from recording, from dispatch or from a subclass
    /// handler go to Utils.Log.ReportException and are swallowed, so the caller never sees them.
    /// </summary>
    public void ProcessMessage(IMessage message)
    {
        try
        {
            DoProcessMessage(message);
        }
        catch (Exception ex)
        {
            Utils.Log.ReportException(ex);
        }
    }

    private void DoProcessMessage(IMessage message)
    {
        // Working-copy changes are logged before the message's own handler runs, for every
        // message. This includes an unrecognized one, which only throws after this step.
        LogWorkingCopyChanges();

        // Switch message types

        if (message is AfterAddMessage)
        {
            // Because `is` also matches derived types, the order of these branches decides which
            // handler runs if one message type derives from another. Each Ex variant is tested
            // before its plain counterpart.
            LogAfterAdd(message as AfterAddMessage);
        }
        else if (message is AfterProjectOpenedMessage)
        {
            LogAfterProjectOpened(message as AfterProjectOpenedMessage);
        }
        else if (message is AfterRemoveExMessage)
        {
            LogAfterRemoveEx(message as AfterRemoveExMessage);
        }
        else if (message is AfterRemoveMessage)
        {
            LogAfterRemove(message as AfterRemoveMessage);
        }
        else if (message is AfterRenameMessage)
        {
            LogAfterRename(message as AfterRenameMessage);
        }
        else if (message is BeforeDropMessage)
        {
            LogBeforeDrop(message as BeforeDropMessage);
        }
        else if (message is BeginAddMessage)
        {
            LogBeginAdd(message as BeginAddMessage);
        }
        else if (message is BeginDropAreaMessage)
        {
            LogBeginDropArea(message as BeginDropAreaMessage);
        }
        else if (message is BeginDropMessage)
        {
            LogBeginDrop(message as BeginDropMessage);
        }
        else if (message is BeginDropNotifyMessage)
        {
            LogBeginDropNotify(message as BeginDropNotifyMessage);
        }
        else if (message is BeginExecCommandMessage)
        {
            LogBeginExecCommand(message as BeginExecCommandMessage);
        }
        else if (message is BeginProjectWalkMessage)
        {
            LogBeginProjectWalk(message as BeginProjectWalkMessage);
        }                
        else if (message is BeginRemoveItemMessage)
        {
            LogBeginRemoveItem(message as BeginRemoveItemMessage);
        }
        else if (message is BeginRemoveItemsMessage)
        {
            LogBeginRemoveItems(message as BeginRemoveItemsMessage);
        }
        else if (message is BeginSaveItemMessage)
        {
            LogBeginSaveItem(message as BeginSaveItemMessage);
        }
        else if (message is BeginSetPropertyMessage)
        {
            LogBeginSetProperty(message as BeginSetPropertyMessage);
        }
        else if (message is CopyMessage)
        {
            LogCopy(message as CopyMessage);
        }
        else if (message is CutMessage)
        {
            LogCut(message as CutMessage);
        }
        else if (message is EndAddMessage)
        {
            LogEndAdd(message as EndAddMessage);
        }
        else if (message is EndDropAreaMessage)
        {
            LogEndDropArea(message as EndDropAreaMessage);
        }
        else if (message is EndDropMessage)
        {
            LogEndDrop(message as EndDropMessage);
        }
        else if (message is EndDropNotifyMessage)
        {
            LogEndDropNotify(message as EndDropNotifyMessage);
        }
        else if (message is EndExecCommandMessage)
        {
            LogEndExecCommand(message as EndExecCommandMessage);
        }
        else if (message is EndProjectWalkMessage)
        {
            LogEndProjectWalk(message as EndProjectWalkMessage);
        }
        else if (message is EndRemoveItemMessage)
        {
            LogEndRemoveItem(message as EndRemoveItemMessage);
        }
        else if (message is EndRemoveItemsMessage)
        {
            LogEndRemoveItems(message as EndRemoveItemsMessage);
        }
        else if (message is EndSaveItemMessage)
        {
            LogEndSaveItem(message as EndSaveItemMessage);
        }
        else if (message is EndSetPropertyMessage)
        {
            LogEndSetProperty(message as EndSetPropertyMessage);
        }
        else if (message is PasteMessage)
        {
            LogPaste(message as PasteMessage);
        }
        else if (message is QueryAddExMessage)
        {
            LogQueryAddEx(message as QueryAddExMessage);
        }
        else if (message is QueryAddMessage)
        {
            LogQueryAdd(message as QueryAddMessage);
        }
        else if (message is QueryRemoveExMessage)
        {
            LogQueryRemoveEx(message as QueryRemoveExMessage);
        }
        else if (message is QueryRemoveMessage)
        {
            LogQueryRemove(message as QueryRemoveMessage);
        } 
        else if (message is QueryRenameMessage)
        {
            LogQueryRename(message as QueryRenameMessage);
        }
        else if (message is CPSProjectAfterAddMessage)
        {
            LogCPSProjectAfterAdd(message as CPSProjectAfterAddMessage);
        }
        else if (message is WorkspaceNodesAddedMessage)
        {
            LogWorkspaceNodesAdded(message as WorkspaceNodesAddedMessage);
        }
        else if (message is WorkspaceNodesMovedMessage)
        {
            LogWorkspaceNodesMoved(message as WorkspaceNodesMovedMessage);
        }
        else if (message is WorkspaceNodesDeletedMessage)
        {
            LogWorkspaceNodesDeleted(message as WorkspaceNodesDeletedMessage);
        }
        else
        {
            // An unrecognized message type ends up here. ProcessMessage catches and reports the
            // exception, so no handler runs but the working-copy changes above were already
            // logged.
            throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Creates the recorder on the first call and hooks its four events to the abstract path
    /// callbacks. Every call, including the first, then asks it to log changes. The null check
    /// keeps the handlers from being subscribed more than once.
    /// </summary>
    private void LogWorkingCopyChanges()
    {
        if (wcRecorder == null)
        {
            wcRecorder = new WorkingCopyRecorder(wcRootControl);
            wcRecorder.LogDirectoryDeletion += LogDirectoryDeletion;
            wcRecorder.LogFileDeletion += LogFileDeletion;
            wcRecorder.LogDirectoryCreation += LogDirectoryCreation;
            wcRecorder.LogFileCreation += LogFileCreation;
        }

        // Whatever the recorder raises reaches the subclass through the four handlers wired above.
        wcRecorder.LogChanges();
    }
 
    /// <summary>
    /// Finds the working-copy root that contains the path and strips that root's prefix, comparing
    /// case-insensitively with the invariant culture. For example, root "C:\Wc" and path
    /// "c:\wc\src\a.cs" give "\src\a.cs". The result is null when no root is found or when the path
    /// does not start with the root.
    /// </summary>
    protected string GetWcRootRelativePath(string path)
    {
        var wcRoots = wcRootControl.GetWCRoots();
        var rootPath = wcRoots.FindRootPath(path);

        if (rootPath != null && path.StartsWith(rootPath, true, CultureInfo.InvariantCulture))
        {
            // Only Length characters are removed, so the separator after the root is kept whenever
            // the root path itself has no trailing separator.
            return (path.Remove(0, rootPath.Length));
        }

        return null;
    }

    /// <summary>
    /// There is one handler per message kind, and DoProcessMessage calls exactly the one matching
    /// the runtime type with the already-cast message.
    /// </summary>
    protected abstract void LogAfterAdd(AfterAddMessage message);
    protected abstract void LogAfterProjectOpened(AfterProjectOpenedMessage message);
    protected abstract void LogAfterRemoveEx(AfterRemoveExMessage message);
    protected abstract void LogAfterRemove(AfterRemoveMessage message);
    protected abstract void LogAfterRename(AfterRenameMessage message);
    protected abstract void LogBeforeDrop(BeforeDropMessage message);
    protected abstract void LogBeginAdd(BeginAddMessage message);
    protected abstract void LogBeginDropArea(BeginDropAreaMessage message);
    protected abstract void LogBeginDrop(BeginDropMessage message);
    protected abstract void LogBeginDropNotify(BeginDropNotifyMessage message);
    protected abstract void LogBeginExecCommand(BeginExecCommandMessage message);
    protected abstract void LogBeginProjectWalk(BeginProjectWalkMessage message);
    protected abstract void LogBeginRemoveItem(BeginRemoveItemMessage message);
    protected abstract void LogBeginRemoveItems(BeginRemoveItemsMessage message);
    protected abstract void LogBeginSaveItem(BeginSaveItemMessage message);
    protected abstract void LogBeginSetProperty(BeginSetPropertyMessage message);
    protected abstract void LogCopy(CopyMessage message);
    protected abstract void LogCut(CutMessage message);
    protected abstract void LogEndAdd(EndAddMessage message);
    protected abstract void LogEndDropArea(EndDropAreaMessage message);
    protected abstract void LogEndDrop(EndDropMessage message);
    protected abstract void LogEndDropNotify(EndDropNotifyMessage message);
    protected abstract void LogEndExecCommand(EndExecCommandMessage message);
    protected abstract void LogEndProjectWalk(EndProjectWalkMessage message);
    protected abstract void LogEndRemoveItem(EndRemoveItemMessage message);
    protected abstract void LogEndRemoveItems(EndRemoveItemsMessage message);
    protected abstract void LogEndSaveItem(EndSaveItemMessage message);
    protected abstract void LogEndSetProperty(EndSetPropertyMessage message);
    protected abstract void LogPaste(PasteMessage message);
    protected abstract void LogQueryAddEx(QueryAddExMessage message);
    protected abstract void LogQueryAdd(QueryAddMessage message);
    protected abstract void LogQueryRemoveEx(QueryRemoveExMessage message);
    protected abstract void LogQueryRemove(QueryRemoveMessage message);
    protected abstract void LogQueryRename(QueryRenameMessage message);

    // CPS Project (aka SharedProject) messages
    protected abstract void LogCPSProjectAfterAdd(CPSProjectAfterAddMessage message);

    // WorkspaceNodes messages
    protected abstract void LogWorkspaceNodesAdded(WorkspaceNodesAddedMessage message);
    protected abstract void LogWorkspaceNodesMoved(WorkspaceNodesMovedMessage message);
    protected abstract void LogWorkspaceNodesDeleted(WorkspaceNodesDeletedMessage message);

    // WorkingCopyRecorder messages
    protected abstract void LogDirectoryDeletion(string path);
    /// <summary>
    /// These path callbacks, together with LogDirectoryDeletion above, are subscribed to the
    /// recorder's events the first time a message is processed.
    /// </summary>
    protected abstract void LogFileDeletion(string path);
    protected abstract void LogDirectoryCreation(string path);
    protected abstract void LogFileCreation(string path);

    #region Private Members

    /// <summary>
    /// Kept for the lifetime of the logger because every path lookup fetches the current roots from
    /// it again.
    /// </summary>
    private readonly IWcRootControl wcRootControl;
    /// <summary>
    /// Null until the first message arrives. After that it keeps the same instance and its event
    /// subscriptions.
    /// </summary>
    private WorkingCopyRecorder wcRecorder;

    #endregion
}

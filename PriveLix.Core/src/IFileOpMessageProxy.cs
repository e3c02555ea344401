/*
 * Exposes one message through a set of typed properties. Message gives the general form. Each
 * other property names one stage of a file or project operation: query, begin, end, before or
 * after steps for add, rename, remove, drop, property setting, command execution, clipboard
 * actions, saving and project walks.
 */
namespace PriveLix.Core
{


    public interface IFileOpMessageProxy
    {
        IMessage Message { get; }
        QueryAddMessage QueryAdd { get; }
        AfterAddMessage AfterAdd { get; }
        AfterProjectOpenedMessage AfterProjectOpened { get; }
        QueryRenameMessage QueryRename { get; }
        AfterRenameMessage AfterRename { get; }
        QueryRemoveMessage QueryRemove { get; }
        /// <summary>
        /// Begin and End pairs exist for Remove, Drop, DropNotify, SetProperty, ExecCommand,
        /// SaveItem, ProjectWalk and RemoveItem. EndRemoveItems has no matching Begin.
        /// </summary>
        BeginRemoveMessage BeginRemove { get; }
        EndRemoveMessage EndRemove { get; }
        AfterRemoveMessage AfterRemove { get; }
        BeginDropMessage BeginDrop { get; }
        EndDropMessage EndDrop { get; }
        BeforeDropMessage BeforeDrop { get; }
        BeginDropNotifyMessage BeginDropNotify { get; }
        EndDropNotifyMessage EndDropNotify { get; }
        BeginSetPropertyMessage BeginSetProperty { get; }
        EndSetPropertyMessage EndSetProperty { get; }
        BeginExecCommandMessage BeginExecCommand { get; }
        EndExecCommandMessage EndExecCommand { get; }
        CutMessage Cut { get; }
        CopyMessage Copy { get; }
        PasteMessage Paste { get; }
        BeginSaveItemMessage BeginSaveItem { get; }
        EndSaveItemMessage EndSaveItem { get; }
        CreateProjectMessage CreateProject { get; }
        BeginProjectWalkMessage BeginProjectWalk { get; }
        EndProjectWalkMessage EndProjectWalk { get; }
        /// <summary>
        /// The Ex forms sit alongside the plain QueryAdd, QueryRemove and AfterRemove properties.
        /// </summary>
        QueryAddExMessage QueryAddEx { get; }
        QueryRemoveExMessage QueryRemoveEx { get; }
        AfterRemoveExMessage AfterRemoveEx { get; }
        BeginRemoveItemMessage BeginRemoveItem { get; }
        EndRemoveItemMessage EndRemoveItem { get; }
        EndRemoveItemsMessage EndRemoveItems { get; }
    }
}

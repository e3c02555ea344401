/*
 * Declares delegate signatures for node and workspace change events: deletion begin and end, add
 * and remove queries, removal notices, and workspace moves, adds and deletes.
 */
namespace PriveLix.VS.Interface
{
    public delegate void DeleteItemsBeginEventHandler(object sender, RemoveItemsEventArgs e);
    /// <summary>
    /// Unlike the begin handler, this one carries no event arguments, so subscribers receive only
    /// the sender.
    /// </summary>
    public delegate void DeleteItemsEndEventHandler(object sender);

    public delegate void QueryAddNodesExEventHandler(object sender, QueryAddNodesExEventArgs e);
    public delegate void QueryRemoveNodesExEventHandler(object sender, QueryRemoveNodesExEventArgs e);

    public delegate void NodesRemovedExEventHandler(object sender, NodesRemovedExEventArgs e);

    public delegate void WorkspaceNodesMovedEventHandler(object sender, WorkspaceNodesMovedEventArgs e);
    public delegate void WorkspaceNodesAddedEventHandler(object sender, WorkspaceNodesAddedEventArgs e);
    public delegate void WorkspaceNodesDeletedEventHandler(object sender, WorkspaceNodesDeletedEventArgs e);
}

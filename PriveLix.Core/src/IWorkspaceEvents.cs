/*
 * Message types that carry workspace and project event data into the file-operations message flow.
 * Each one takes the node array from its event arguments.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class QueryAddExMessage : IMessage
    {
        public QueryAddNodesExEventArgs.Node[] Nodes;
        /// <summary>
        /// Result is set to true in the constructor and is a public field, so handlers of the
        /// message can overwrite it.
        /// </summary>
        public bool Result;
        public QueryAddExMessage(QueryAddNodesExEventArgs e)
        {
            // Only the array reference is stored, so the message and the event arguments share the
            // same node objects.
            Nodes = e.nodes;
            Result = true;
        }
    }

    public class QueryRemoveExMessage : IMessage
    {
        public QueryRemoveNodesExEventArgs.Node[] Nodes;
        /// <summary>
        /// As with the add query, Result starts as true until a handler changes it.
        /// </summary>
        public bool Result;

        public QueryRemoveExMessage(QueryRemoveNodesExEventArgs e)
        {
            Nodes = e.nodes;
            Result = true;
        }
    }

    public class CPSProjectAfterAddMessage : IMessage
    {
        public CPSProjectNodesAddedEventArgs.Node[] Nodes;
        /// <summary>
        /// Copied from the event's changeAlreadyOccurred flag, so handlers can tell whether the
        /// project had already applied the change.
        /// </summary>
        public bool ChangeAlreadyOccurred;

        public CPSProjectAfterAddMessage(CPSProjectNodesAddedEventArgs e)
        {
            Nodes = e.nodes;
            ChangeAlreadyOccurred = e.changeAlreadyOccurred;
        }
    }

    public class WorkspaceNodesAddedMessage : IMessage
    {
        public WorkspaceNodesAddedEventArgs.Node[] Nodes;

        public WorkspaceNodesAddedMessage(WorkspaceNodesAddedEventArgs e)
        {
            Nodes = e.nodes;
        }
    }

    public class WorkspaceNodesMovedMessage : IMessage
    {
        public WorkspaceNodesMovedEventArgs.Node[] Nodes;

        public WorkspaceNodesMovedMessage(WorkspaceNodesMovedEventArgs e)
        {
            Nodes = e.nodes;
        }
    }
}

/*
 * Veto query for renames: each node pairs an old and a new name with a directory flag. Its result
 * starts true, so a rename is allowed unless some handler clears it.
 */
using System;

namespace PriveLix.VS.Interface
{
    public class QueryRenameNodesEventArgs : EventArgs
    {
        public class Node
        {
            public readonly string oldName;
            public readonly string newName;
            public readonly bool isDir;
            public bool result;

            public Node( string oldName, string newName, bool isDir )
            {
                this.oldName = oldName;
                this.newName = newName;
                this.isDir = isDir;
                this.result = true;
            }
        }

        public QueryRenameNodesEventArgs.Node[] nodes;

        public QueryRenameNodesEventArgs( QueryRenameNodesEventArgs.Node[] nodes )
        {
            this.nodes = nodes;
        }

        public void SetAllResult( bool result )
        {
            // Overwrites every node, which discards per-node answers that other handlers set
            // earlier; a null nodes array throws.
            foreach( Node node in nodes )
            {
                node.result = result;
            }
        }
    }
}

/*
 * Asks handlers whether each proposed node may be added. Every node starts with result true, and a
 * handler vetoes by clearing it on single nodes or on all of them through SetAllResult.
 */
using System;

namespace PriveLix.VS.Interface
{
    public class QueryAddNodesEventArgs : EventArgs
    {
        public class Node
        {
            public readonly string name;
            public readonly bool isDir;
            public bool result;

            public Node( string name, bool isDir )
            {
                this.name = name;
                this.isDir = isDir;
                this.result = true;
            }
        }

        public QueryAddNodesEventArgs.Node[] nodes;
        
        public QueryAddNodesEventArgs( QueryAddNodesEventArgs.Node[] nodes )
        {
            this.nodes = nodes;
        }

        public void SetAllResult( bool result )
        {
            // Throws NullReferenceException if nodes is null; an empty array leaves nothing to
            // change.
            foreach( Node node in nodes )
            {
                node.result = result;
            }
        }

    }

}

/*
 * Same veto pattern as the add query, applied to removals. Each node defaults to result true and
 * turns its NodeType into a directory flag, and SetAllResult overwrites every node's answer.
 */
using System;

namespace PriveLix.VS.Interface
{
    public class QueryRemoveNodesEventArgs : EventArgs
    {
        public class Node
        {
            public readonly string name;
            public readonly bool isDir;
            public bool result;

            public Node( string name, NodeType nodeType )
            {
                this.name = name;
                this.isDir = ( NodeType.Directory == nodeType );
                this.result = true;
            }
        }

        public QueryRemoveNodesEventArgs.Node[] nodes;

        public QueryRemoveNodesEventArgs( QueryRemoveNodesEventArgs.Node[] nodes )
        {
            this.nodes = nodes;
        }

        public void SetAllResult( bool result )
        {
            // A null nodes array throws here.
            foreach( Node node in nodes )
            {
                node.result = result;
            }
        }
    }

}

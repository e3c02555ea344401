/*
 * Event data that lists removed nodes. Unlike the added-nodes variant, each node takes a NodeType
 * and keeps only whether it equals Directory.
 */
using System;

namespace PriveLix.VS.Interface
{
    public class NodesRemovedEventArgs : EventArgs
    {
        public class Node
        {
            public readonly string name;
            public readonly bool isDir;

            public Node( string name, NodeType nodeType )
            {
                this.name = name;
                // Folder is an alias of Directory, so it also yields true; File yields false.
                this.isDir = ( NodeType.Directory == nodeType );
            }
        }

        public NodesRemovedEventArgs.Node[] nodes;

        public NodesRemovedEventArgs( NodesRemovedEventArgs.Node[] nodes )
        {
            this.nodes = nodes;
        }
    }
}

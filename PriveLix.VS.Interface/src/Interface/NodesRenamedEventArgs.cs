/*
 * Event data that lists renames; each node holds an old name, a new name and a directory flag, all
 * fixed at construction. The outer nodes array field itself stays public and writable.
 */
using System;

namespace PriveLix.VS.Interface
{
    public class NodesRenamedEventArgs : EventArgs
    {
        public class Node
        {
            public readonly string oldName;
            public readonly string newName;
            public readonly bool isDir;

            public Node( string oldName, string newName, bool isDir )
            {
                this.oldName = oldName;
                this.newName = newName;
                this.isDir = isDir;
            }
        }
        public NodesRenamedEventArgs.Node[] nodes;

        public NodesRenamedEventArgs( NodesRenamedEventArgs.Node[] nodes )
        {
            this.nodes = nodes;
        }
    }
}

/*
 * Event data that lists added nodes, each a name and a directory flag. The array is stored by
 * reference as passed, so handlers see the caller's array itself.
 */
using System;

namespace PriveLix.VS.Interface
{
    public class NodesAddedEventArgs : EventArgs
    {
        public class Node
        {
            public readonly string name;
            public readonly bool isDir;

            public Node( string name,
                         bool isDir )
            {
                this.name = name;
                this.isDir = isDir;
            }
        }
        public NodesAddedEventArgs.Node[] nodes;

        public NodesAddedEventArgs( NodesAddedEventArgs.Node[] nodes )
        {
            this.nodes = nodes;
        }

    }
}

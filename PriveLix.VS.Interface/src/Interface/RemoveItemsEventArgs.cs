/*
 * Event data for a removal: each node carries a path, a directory flag and a membership flag, and
 * the RemoveType is reduced to delFromStorage.
 */
using System;

namespace PriveLix.VS.Interface
{
    public class RemoveItemsEventArgs : EventArgs
    {
        public class Node
        {
            public string Path;
            public bool IsDir;
            public bool IsMember;

            public Node( string path, bool isDir, bool isMember )
            {
                Path = path;
                IsDir = isDir;
                IsMember = isMember;
            }
        }
        public RemoveItemsEventArgs.Node[] nodes;
        public bool delFromStorage;

        public RemoveItemsEventArgs( RemoveItemsEventArgs.Node[] nodes, RemoveType removeType )
        {
            this.nodes = nodes;
            // True only for RemoveFromStorage or its alias DeleteItem; ExcludeFromProject and
            // RemoveFromProject give false.
            delFromStorage = removeType == RemoveType.RemoveFromStorage;
        }

    }
}

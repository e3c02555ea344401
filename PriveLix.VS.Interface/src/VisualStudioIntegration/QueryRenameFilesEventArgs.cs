/*
 * Lets handlers allow or refuse each proposed rename in a batch. Every entry starts with result
 * true, and handlers can change it per file or for all entries at once through SetAllResult.
 */
using System;

namespace VisualStudioIntegration
{
    public class QueryRenameFilesEventArgs : EventArgs
    {
        public class File
        {
            public readonly string oldName;
            public readonly string newName;
            public readonly bool isDir;
            /// <summary>
            /// This is the only writable field of an entry, and it starts as true, so a handler
            /// that does nothing leaves the rename allowed.
            /// </summary>
            public bool result;

            public File(string oldName, string newName, bool isDir)
            {
                this.oldName = oldName;
                this.newName = newName;
                this.isDir = isDir;
                this.result = true;
            }
        }

        public QueryRenameFilesEventArgs.File[] files;

        public QueryRenameFilesEventArgs(QueryRenameFilesEventArgs.File[] files)
        {
            this.files = files;
        }

        /// <summary>
        /// Overwrites every entry, including any earlier per-file choice. The foreach throws
        /// NullReferenceException if files is null.
        /// </summary>
        public void SetAllResult(bool result)
        {
            foreach(File file in files)
            {
                file.result = result;
            }
        }
    }

    public delegate void QueryRenameFilesEventHandler(object sender, QueryRenameFilesEventArgs e);
}

/*
 * Packages a batch of renames that have taken place, each with old name, new name and a directory
 * flag, for FilesRenamedEventHandler subscribers. Unlike the query arguments, the entries carry no
 * result to write back.
 */
using System;

namespace VisualStudioIntegration
{
    public class FilesRenamedEventArgs : EventArgs
    {
        public class File
        {
            public readonly string oldName;
            public readonly string newName;
            public readonly bool isDir;

            public File(string oldName, string newName, bool isDir)
            {
                this.oldName = oldName;
                this.newName = newName;
                this.isDir = isDir;
            }
        }

        /// <summary>
        /// The constructor stores the caller's array reference as is, and the field stays public
        /// and assignable, so handlers share and can alter that array.
        /// </summary>
        public FilesRenamedEventArgs.File[] files;

        public FilesRenamedEventArgs(FilesRenamedEventArgs.File[] files)
        {
            this.files = files;
        }
    }

    public delegate void FilesRenamedEventHandler(object sender, FilesRenamedEventArgs e);
}

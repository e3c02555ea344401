/*
 * Copies a file or directory tree to a temporary location at construction and can later copy it
 * back over the original. Copying goes through a FilesReplicator, or through an
 * NtfsFilesReplicator when the options enable it and it supports both paths. Its start-copy
 * callback records each path's file attributes during the initial copy only. Restore and Dispose
 * both reapply those recorded attributes to paths that still exist, and Dispose also deletes the
 * temporary copy.
 */
using System.Collections;
using System.IO;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public class DiskStructureBackup : IBackup
    {
        private bool disposed = false;
        /// <summary>
        /// Set once Restore begins and never cleared, so attributes are captured only during the
        /// copy made by the constructor.
        /// </summary>
        private bool restoring = false;
        private readonly string originalPath;
        private readonly string backupPath;
        private Hashtable attributes = new Hashtable();
        private FilesReplicator replicator;

        public DiskStructureBackup(string path)
        {
            IOptionsAccessor options = new OptionsAccessor();

            originalPath = path;
            backupPath = FileUtils.GetTempPathName(originalPath);

            FilesReplicator.StartCopyHandler startCopyHandler = OnStartCopy;

            if (options.IsNtfsReplicatorEnabled() && NtfsFilesReplicator.IsSupported(originalPath, backupPath))
                replicator = new NtfsFilesReplicator(startCopyHandler, null);
            else
                replicator = new FilesReplicator(startCopyHandler, null);

            replicator.Run(originalPath, backupPath);
        }

        public void Dispose()
        {
            if (FileUtils.EntryExists(backupPath))
                ManagedSVN.IO.Remove(backupPath);

            this.RestoreAllAttributes();
            disposed = true;
        }

        public void Restore()
        {
            // The original is removed first so the copy back starts from an empty target.
            if (FileUtils.EntryExists(originalPath))
                ManagedSVN.IO.Remove(originalPath);

            restoring = true;
            replicator.Run(backupPath, originalPath);

            this.RestoreAllAttributes();
        }

        private void RestoreAllAttributes()
        {
            foreach (DictionaryEntry e in attributes)
            {
                string path = (string) e.Key;
                if (FileUtils.EntryExists(path))
                    System.IO.File.SetAttributes(path, (FileAttributes)e.Value);
            }
        }

        private void SaveAttributes(string path)
        {
            attributes[path] = System.IO.File.GetAttributes(path);
        }

        private bool OnStartCopy(string path)
        {
            if (!restoring)
                SaveAttributes(path);
            return true;
        }
    }
}

/*
 * Keeps one DiskStructureBackup per path, keyed by FileUtils.NormalizePath. A path can be copied
 * aside, copied back later with Restore, and all copies are removed together when the set is
 * disposed.
 */
using System;
using System.Collections;
using PriveLix.Utils;

namespace PriveLix.Core
{
   public class BackupSet : IDisposable
    {
        private CaseInsensitiveHashtable backupsHash = new CaseInsensitiveHashtable();

        public void Backup(string path)
        {
            // A second Backup under the same key replaces the table entry with a fresh copy.
            string key = GetKey(path);
            IBackup backup = new DiskStructureBackup(path);
            backupsHash[key] = backup;
        }

        public void Restore(string path)
        {
            string key = GetKey(path);
            // For a path never backed up, the lookup gives null and the Restore call throws
            // NullReferenceException; Contains allows checking first.
            IBackup backup = (IBackup)backupsHash[key];
            backup.Restore();
        }

        public bool Contains(string path)
        {
            return backupsHash.ContainsKey(GetKey(path));
        }

        #region IDisposable Members

        public void Dispose()
        {
            foreach (DictionaryEntry e in backupsHash)
            {
                IBackup backup = (IBackup)e.Value;
                backup.Dispose();
            }
        }

        #endregion

        private static string GetKey(string path)
        {
            return FileUtils.NormalizePath(path);
        }


    }
}

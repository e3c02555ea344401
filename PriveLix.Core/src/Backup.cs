using System;
using System.IO;
using PriveLix.Utils;

namespace PriveLix.Core
{
    /// <summary>
    /// This class represent backup of specific file/dir.
    /// Backed up file/dir resides in temporary location that is removed after call to Dispose.
    /// Backup copy can be used to restore back the original file/dir or it can be used to rollback changes to the original file/dir.
    /// </summary>
    public class Backup : IBackup, IDisposable
    {
        readonly string originalPath;
        readonly bool isDir;
        readonly string backupDir;
        readonly string backupPath;

        bool disposed = false;

        /// <summary>
        /// Instantiate the backup copy.
        /// </summary>
        /// <param name="path">Full path to the file/dir that should be back up.</param>
        /// <param name="isDir">Specifies whether given path is directory or not.</param>
        public Backup(string path, bool isDir)
        {
            this.originalPath = path;
            this.isDir = isDir;
            this.backupDir = Path.Combine(Path.GetTempPath(), "PriveLix.Backup." + Guid.NewGuid().ToString());
            
            Directory.CreateDirectory(this.backupDir);
            this.backupPath = Path.Combine(this.backupDir, Path.GetFileName(originalPath));

            if (isDir)
                FileUtils.CopyDirectory(originalPath, backupPath);
            else
                File.Copy(originalPath, backupPath);
        }

        /// <summary>
        /// Dispose any resources allocated by the backup copy.
        /// </summary>
        public void Dispose()
        {
            FileUtils.DeleteDirectory(backupDir);
            disposed = true;
        }

        /// <summary>
        /// Restores back the original file/dir.
        /// </summary>
        public void Restore()
        {
            if (isDir)
            {
                if (Directory.Exists(originalPath))
                    FileUtils.DeleteDirectory(originalPath);

                FileUtils.CopyDirectory(backupPath, originalPath);
            }
            else
            {
                if (File.Exists(originalPath))
                    File.Delete(originalPath);

                File.Copy(backupPath, originalPath);
            }
        }
 
    }
}

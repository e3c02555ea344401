/*
 * Copies a file or a whole directory tree, asking a start callback before each file or directory
 * and calling a finish callback after it. Run chooses between file and directory copying. Copy
 * recurses through subdirectories, and CopyFile hands each file to the overridable ReplicateFile.
 * A false from the start callback skips that item, and for a directory its entire subtree.
 */
using System.IO;

namespace PriveLix.Utils {
    public class FilesReplicator {
        public delegate bool StartCopyHandler(string path);
        public delegate void FinishCopyHandler(string path);

        private readonly StartCopyHandler startHandler;
        private readonly FinishCopyHandler finishHandler;

        /// <summary>
        /// Null handlers become no-op defaults, so later calls never need null checks.
        /// </summary>
        public FilesReplicator(StartCopyHandler startHandler, FinishCopyHandler finishHandler) {
            if (startHandler != null)
                this.startHandler = startHandler;
            else
                this.startHandler = EmptyStartCopyHandler;

            if (finishHandler != null)
                this.finishHandler = finishHandler;
            else
                this.finishHandler = EmptyFinishCopyHandler;
        }

        public void Run(string source, string target) {
            if (File.Exists(source)) {
                this.CopyFile(new FileInfo(source), target);
            } else {
                // Any source that is not an existing file is treated as a directory.
                this.Copy(source, target);
            }
        }

        private void Copy(string srcPath, string dstPath) {
            if (!this.startHandler(srcPath))
                return;

            System.IO.Directory.CreateDirectory(dstPath);

            DirectoryInfo srcDirectory = new DirectoryInfo(srcPath);
            DirectoryInfo dstDirectoryInfo = new DirectoryInfo(dstPath);

            // Copying files

            foreach (FileInfo file in srcDirectory.GetFiles()) {
                string destFilePath = Path.Combine(dstDirectoryInfo.FullName, file.Name);
                this.CopyFile(file, destFilePath);
            }

            // Copying nested subdirectories

            foreach (DirectoryInfo subdir in srcDirectory.GetDirectories()) {
                string destSubdirPath = Path.Combine(dstDirectoryInfo.FullName, subdir.Name);
                this.Copy(subdir.FullName, destSubdirPath);
            }

            // Finish fires only after every file and subdirectory below has been handled.
            this.finishHandler(dstPath);
        }

        private void CopyFile(FileInfo src, string dstPath) {
            if (!this.startHandler(src.FullName))
                return;

            this.ReplicateFile(src, dstPath);
            this.finishHandler(dstPath);
        }

        private bool EmptyStartCopyHandler(string path) {
            return true;
        }

        private void EmptyFinishCopyHandler(string path) {

        }

        /// <summary>
        /// Subclasses can change how a single file is copied; FileInfo.CopyTo without overwrite
        /// throws if the target exists.
        /// </summary>
        protected virtual void ReplicateFile(FileInfo src, string dst) {
            src.CopyTo(dst);
        }
    }
}

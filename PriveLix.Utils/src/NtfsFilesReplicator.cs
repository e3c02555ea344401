using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace PriveLix.Utils {
    /// <summary>
    /// Replicates a tree on one NTFS volume by giving each file a hard link in the target instead of a copy,
    /// so a backup of a large tree costs no data copying.
    /// </summary>
    public class NtfsFilesReplicator : FilesReplicator {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CreateHardLink(string lpFileName, string lpExistingFileName, IntPtr lpSecurityAttributes);

        public NtfsFilesReplicator(StartCopyHandler startHandler, FinishCopyHandler finishHandler)
            : base(startHandler, finishHandler) {
        }

        /// <summary>
        /// Hard links need both paths on the same NTFS volume.
        /// </summary>
        public static bool IsSupported(string source, string target) {
            if (!Win32.IsWindows)
                return false;

            string sourceRoot = Path.GetPathRoot(Path.GetFullPath(source));
            string targetRoot = Path.GetPathRoot(Path.GetFullPath(target));
            if (!string.Equals(sourceRoot, targetRoot, StringComparison.OrdinalIgnoreCase))
                return false;

            try {
                return string.Equals(new DriveInfo(sourceRoot).DriveFormat, "NTFS", StringComparison.OrdinalIgnoreCase);
            } catch (ArgumentException) {
                return false; // a UNC share is no local drive
            }
        }

        protected override void ReplicateFile(FileInfo src, string dst) {
            if (!CreateHardLink(dst, src.FullName, IntPtr.Zero))
                throw new Win32Exception(Marshal.GetLastWin32Error());
        }
    }
}

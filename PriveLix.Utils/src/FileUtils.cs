using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;

namespace PriveLix.Utils
{
    /// <summary>
    /// File system path helpers. Paths compare without regard to case, as the file system of Windows does.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// How a watched file changed (FileChangesTracker).
        /// </summary>
        public enum FileChangeType { Modification, Deletion }

        private static readonly char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

        /// <summary>
        /// The path's root without its trailing separator ("C:", "\\server\share", "" for "/"),
        /// followed by the names below it.
        /// </summary>
        public static string[] SplitIntoElements(string path)
        {
            var root = Path.GetPathRoot(path);
            var names = path.Substring(root.Length).Split(separators, StringSplitOptions.RemoveEmptyEntries);
            return new[] { root.TrimEnd(separators) }.Concat(names).ToArray();
        }

        public static string EnsureDirSeparator(string path)
        {
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The full path without a trailing separator (a root keeps its own).
        /// </summary>
        public static string NormalizePath(string path)
        {
            var fullPath = Path.GetFullPath(path);
            var trimmed = fullPath.TrimEnd(separators);
            return trimmed.Length < Path.GetPathRoot(fullPath).Length ? fullPath : trimmed;
        }

        public static bool ArePathsEqual(string path1, string path2)
        {
            return string.Equals(NormalizePath(path1), NormalizePath(path2), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether the path lies under the parent path, or is the parent itself when inclusive.
        /// </summary>
        public static bool IsPathDescendant(string parentPath, string path, bool inclusive = true)
        {
            parentPath = NormalizePath(parentPath);
            path = NormalizePath(path);
            if (string.Equals(parentPath, path, StringComparison.OrdinalIgnoreCase))
                return inclusive;

            return path.StartsWith(EnsureDirSeparator(parentPath), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The parent folder, or null for a root.
        /// </summary>
        public static string GetParentName(string path)
        {
            return Path.GetDirectoryName(NormalizePath(path));
        }

        public static string GetFileName(string path)
        {
            return Path.GetFileName(path.TrimEnd(separators));
        }

        /// <summary>
        /// The path of the second argument relative to the first: "" for the same path, "..\x" for a sibling.
        /// </summary>
        public static string GetRelativePath(string basePath, string path)
        {
            var baseElements = SplitIntoElements(NormalizePath(basePath));
            var elements = SplitIntoElements(NormalizePath(path));

            var common = 0;
            while (common < baseElements.Length && common < elements.Length &&
                   string.Equals(baseElements[common], elements[common], StringComparison.OrdinalIgnoreCase))
                common++;

            if (common == 0)
                return NormalizePath(path);

            var relative = Enumerable.Repeat("..", baseElements.Length - common).Concat(elements.Skip(common));
            return string.Join(Path.DirectorySeparatorChar.ToString(), relative);
        }

        /// <summary>
        /// The folder of a project: the project file's folder, or the path itself for a folder-based project.
        /// </summary>
        public static string GetProjectDirectory(string projectFileName)
        {
            return Directory.Exists(projectFileName) ? NormalizePath(projectFileName) : GetParentName(projectFileName);
        }

        /// <summary>
        /// The path itself if it is an existing folder, else its nearest existing ancestor; "" if there is none.
        /// </summary>
        public static string GetLongestExistingPath(string path)
        {
            try
            {
                path = path.Trim();
                if (path == string.Empty)
                    return path;

                while (path != null && !Directory.Exists(path))
                    path = GetParentName(path);

                return path ?? string.Empty;
            }
            catch (SystemException)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The first of basePath\format(1), basePath\format(2), ... up to maxNumber that does not exist, or null.
        /// </summary>
        public static string GetNumberedPathName(string basePath, string format, int maxNumber)
        {
            for (var i = 1; i <= maxNumber; i++)
            {
                var path = Path.Combine(basePath, string.Format(format, i));
                if (!EntryExists(path))
                    return path;
            }

            return null;
        }

        /// <summary>
        /// A path in the temporary folder, not yet taken, to hold a copy of the given path.
        /// </summary>
        public static string GetTempPathName(string path)
        {
            return Path.Combine(Path.GetTempPath(), "PriveLix.Backup." + Guid.NewGuid().ToString("N") + "." + GetFileName(path));
        }

        public static bool IsCorrectFullPath(string path)
        {
            try
            {
                return !string.IsNullOrEmpty(path) && Path.IsPathRooted(path) && Path.GetFullPath(path) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool EntryExists(string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }

        public static bool IsDirectoryEmpty(string path)
        {
            return !Directory.EnumerateFileSystemEntries(path).Any();
        }

        public static void MakeEmptyFile(string path)
        {
            File.WriteAllBytes(path, new byte[0]);
        }

        public static void CopyDirectory(string sourcePath, string targetPath)
        {
            Directory.CreateDirectory(targetPath);
            foreach (var file in Directory.GetFiles(sourcePath))
                File.Copy(file, Path.Combine(targetPath, Path.GetFileName(file)));
            foreach (var dir in Directory.GetDirectories(sourcePath))
                CopyDirectory(dir, Path.Combine(targetPath, Path.GetFileName(dir)));
        }

        /// <summary>
        /// Deletes the folder with all it holds, read-only files too (Subversion keeps its pristine copies read-only).
        /// </summary>
        public static void DeleteDirectory(string path)
        {
            foreach (var file in Directory.GetFiles(path, "*", System.IO.SearchOption.AllDirectories))
                File.SetAttributes(file, System.IO.FileAttributes.Normal);
            Directory.Delete(path, true);
        }

        /// <summary>
        /// Moves files and folders to the Recycle Bin, asking the user first when confirm is set. Where there is no
        /// Recycle Bin (Linux) they go to the desktop's trash folder, as the freedesktop.org trash specification lays out.
        /// </summary>
        public static void DeleteToRecycleBin(IWin32Window owner, IList<string> paths, bool confirm)
        {
            var dialogs = confirm ? UIOption.AllDialogs : UIOption.OnlyErrorDialogs;
            foreach (var path in paths)
            {
                if (!Win32.IsWindows)
                    MoveToTrash(path);
                else if (Directory.Exists(path))
                    FileSystem.DeleteDirectory(path, dialogs, RecycleOption.SendToRecycleBin);
                else
                    FileSystem.DeleteFile(path, dialogs, RecycleOption.SendToRecycleBin);
            }
        }

        private static void MoveToTrash(string path)
        {
            var trash = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Trash");
            Directory.CreateDirectory(Path.Combine(trash, "files"));
            Directory.CreateDirectory(Path.Combine(trash, "info"));

            path = NormalizePath(path);
            var name = GetFileName(path);
            for (var i = 2; EntryExists(Path.Combine(trash, "files", name)); i++)
                name = GetFileName(path) + "." + i;

            File.WriteAllText(Path.Combine(trash, "info", name + ".trashinfo"), string.Format("[Trash Info]\nPath={0}\nDeletionDate={1:yyyy-MM-ddTHH:mm:ss}\n",
                Uri.EscapeUriString(path), DateTime.Now));
            if (Directory.Exists(path))
                Directory.Move(path, Path.Combine(trash, "files", name));
            else
                File.Move(path, Path.Combine(trash, "files", name));
        }
    }
}

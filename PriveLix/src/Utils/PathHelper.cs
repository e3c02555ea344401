/*
 * Converts an absolute working copy path into a path relative to a solution folder, using ".."
 * segments where the target lies outside the base. Both inputs are normalised with
 * Path.GetFullPath and stripped of a trailing separator. They are then split into segments, and
 * the shared leading segments are dropped before the result is rebuilt.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;

namespace Utils
{
    public class PathHelper {
        public static string ExtractRelativePath(string absolutePath, string basePath) {
            if (absolutePath.Length == 0) {
                throw new ArgumentException("Working copy path is empty");
            }
            if (basePath.Length == 0) {
                throw new ArgumentException("Solution path is empty");
            }
            absolutePath = Path.GetFullPath(absolutePath);
            basePath = Path.GetFullPath(basePath);
            // Paths on different roots have no relative form, so they are refused with an
            // ArgumentException.
            if (!String.Equals(Path.GetPathRoot(absolutePath), Path.GetPathRoot(basePath), StringComparison.OrdinalIgnoreCase)) {
                throw new ArgumentException("Working copy path resides in a different device than solution path");
            }

            absolutePath = RemoveTrailingBackSlash(absolutePath);
            basePath = RemoveTrailingBackSlash(basePath);
            ArrayList parts1 = new ArrayList(absolutePath.Split(Path.DirectorySeparatorChar));
            ArrayList parts2 = new ArrayList(basePath.Split(Path.DirectorySeparatorChar));
            // Segments are compared case-insensitively. Example: C:\a\b\c against C:\a\d leaves
            // [b, c] and [d].
            while (parts1.Count > 0 && parts2.Count > 0 && ((string)parts1[0]).ToUpper() == ((string)parts2[0]).ToUpper()) {
                parts1.RemoveAt(0);
                parts2.RemoveAt(0);
            }
            // One ".." is added per leftover base segment, so the example gives ..\b\c, and
            // identical paths give an empty string.
            while (parts2.Count > 0) {
                parts1.Insert(0, "..");
                parts2.RemoveAt(parts2.Count - 1);
            }
            StringBuilder b = new StringBuilder();
            foreach (String part in parts1) {
                if (b.Length > 0) {
                    b.Append(Path.DirectorySeparatorChar);
                }
                b.Append(part);
            }
            return b.ToString();
        }
        private static string RemoveTrailingBackSlash(string path) {
            // A root such as C:\ keeps its separator after GetFullPath, and without trimming,
            // Split would produce an empty last segment.
            if (path[path.Length - 1] == Path.DirectorySeparatorChar) {
                return path.Substring(0, path.Length - 1);
            }
            return path;
        }

    }
}

/*
 * Splits UNC paths, which start with two separators, into the server-and-share root and the
 * remainder inside that share.
 */
using System;
using System.IO;

namespace PriveLix.Utils {
    public class UNC {
        private static String UNCHeadMark = "\\\\";

        public static Boolean IsUNCPath(String path) {
            return path.StartsWith(UNCHeadMark);
        }

        public static String GetFullShareName(String path) {
            if (!IsUNCPath(path))
                return null;

            path = path.Trim().TrimEnd(Path.DirectorySeparatorChar);
            String[] parts = path.Split(Path.DirectorySeparatorChar);

            // For \\srv\share\a the split gives empty, empty, srv, share, a; fewer than four parts
            // means no share is named.
            if (parts.Length < 4)
                return null;

            String result = Path.Combine(UNCHeadMark, Path.Combine(parts[2], parts[3]));
            return result;
        }

        public static String GetSharedPath(String path) {
            String rootPath = GetFullShareName(path);

            if (rootPath == null)
                return null;

            // For \\srv\share\a the root \\srv\share is cut off, leaving \a, which trims to a.
            path = path.Substring(rootPath.Length);
            path = path.Trim(Path.DirectorySeparatorChar);
            return path;
        }
    }
}

/*
 * Maps a path lying inside a Subversion administrative directory to the directory that contains
 * it, and returns any other path unchanged.
 */
using System;
using System.IO;

namespace PriveLix.Core {
    public class PathNormalizer {
        public static String NormalizePath(String path) {
            var svnControlledDir = GetSvnControlledDir(path);
            if (svnControlledDir != null) {
                return svnControlledDir;
            }

            return path;
        }

        private static String GetSvnControlledDir(String path) {
            var currentPath = path;

            // Walks toward the root one component at a time: for C:\wc\ADM\sub, where
            // IsCurrentSVNAdmDir accepts ADM, sub is checked first, then ADM, and C:\wc is
            // returned; null ends the search once GetDirectoryName yields null at a drive root or
            // empty for a bare name.
            while (true) {
                if (String.IsNullOrEmpty(currentPath))
                    return null;

                var lastPathPart = Path.GetFileName(currentPath);
                var parentDirToSearch = Path.GetDirectoryName(currentPath);

                if (Subversion.SvnClient.IsCurrentSVNAdmDir(lastPathPart))
                    return parentDirToSearch;

                currentPath = parentDirToSearch;
            }
        }
    }
}

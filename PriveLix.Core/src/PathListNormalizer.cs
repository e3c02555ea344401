using System;
using System.Collections;
using System.Collections.Generic;
using PriveLix.Utils;

namespace PriveLix.Core
{
    /// <summary>
    /// Turns a list of queued paths into a list of distinct full paths: empty entries are dropped,
    /// each path is normalized, and a path that repeats (compared without regard to case) is kept
    /// once, at its first place.
    /// </summary>
    public static class PathListNormalizer
    {
        public static string[] Normalize(string[] paths)
        {
            List<string> normalized = new List<string>(paths.Length);
            foreach (string path in paths)
            {
                if (!string.IsNullOrEmpty(path))
                {
                    normalized.Add(FileUtils.NormalizePath(path));
                }
            }
            return RemoveDuplicates(normalized);
        }

        public static string[] RemoveDuplicates(IEnumerable paths)
        {
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            List<string> result = new List<string>();
            foreach (string path in paths)
            {
                if (seen.Add(path))
                {
                    result.Add(path);
                }
            }
            return result.ToArray();
        }
    }
}

using System;
using System.Collections.Generic;

namespace PriveLix.Utils
{
    /// <summary>
    /// Orders file system paths: a trailing separator does not count, and '/' and '\' are one separator.
    /// </summary>
    public sealed class PathComparer : IComparer<string>
    {
        public static readonly PathComparer OrdinalIgnoreCase = new PathComparer(StringComparer.OrdinalIgnoreCase);

        private readonly StringComparer comparer;

        private PathComparer(StringComparer comparer)
        {
            this.comparer = comparer;
        }

        public int Compare(string x, string y)
        {
            return comparer.Compare(Canonical(x), Canonical(y));
        }

        private static string Canonical(string path)
        {
            return path == null ? null : path.Replace('/', '\\').TrimEnd('\\');
        }
    }
}

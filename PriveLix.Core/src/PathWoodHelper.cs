/*
 * Reduces a list of items to its topmost paths, reading each item's path through a delegate the
 * caller supplies. FilterRoots first sorts with CompareAsPath, which puts an item whose path
 * starts with another's after that one. It then keeps each item and drops the consecutive items
 * that lie under it or equal it.
 */
using System;
using System.Collections.Generic;
using PriveLix.Utils;

namespace PriveLix.Core
{
    internal class PathWoodHelper<T>
    {
        private readonly Func<T, string> getPathDelegate;

        public PathWoodHelper(Func<T, string> getPathDelegate)
        {
            this.getPathDelegate = getPathDelegate;
        }


        private int CompareAsPath(T x, T y)
        {
            string xPath = GetPath(x);
            string yPath = GetPath(y);

            xPath = FileUtils.EnsureDirSeparator(xPath);
            yPath = FileUtils.EnsureDirSeparator(yPath);

            if (xPath.StartsWith(yPath, StringComparison.InvariantCultureIgnoreCase))
                return 1;

            if (yPath.StartsWith(xPath, StringComparison.InvariantCultureIgnoreCase))
                return -1;

            return String.Compare(xPath, yPath, StringComparison.InvariantCulture);
        }

        public void FilterRoots(List<T> roots)
        {
            // The skip loop only looks at the items right after the kept one, so it depends on
            // this sort placing nested paths directly behind their parent.
            roots.Sort(CompareAsPath);

            // m is the write index. Kept items are copied forward in place and the tail past m is
            // removed at the end; an empty list stays empty.
            int m = 0;
            for (int i = 0; i < roots.Count;)
            {
                string root = GetPath(roots[i]);

                roots[m] = roots[i];
                i++;
                m++;

                while (i < roots.Count)
                {
                    string folder = GetPath(roots[i]);

                    if (PathWoodUtils.IsSubpath(root, folder) || FileUtils.ArePathsEqual(root, folder))
                    {
                        i++;
                    }
                    else
                        break;
                }
            }

            roots.RemoveRange(m, roots.Count - m);
        }

        private string GetPath(T item)
        {
            return this.getPathDelegate(item);
        }
    }
}

/*
 * Keeps items whose paths are read through a delegate and reduces them to roots, dropping any item
 * whose path equals, or lies under, another item's path. Include only marks the set dirty;
 * filtering runs on the next GetWoodRoots or GetMaxDominator, which sort ancestors ahead of
 * descendants and then skip each run of covered items. GetMaxDominator then climbs from the first
 * root to the nearest path that holds every root.
 */
using System;
using System.Collections.Generic;
using System.IO;

using PriveLix.Utils;

namespace PriveLix.Core
{
	public class PathWoodT<T>
	{
		public delegate string GetPathDelegate(T item);

		private bool isDirty;
		private readonly GetPathDelegate getPathDelegate;

		private List<T> roots = new List<T>();

		public PathWoodT(GetPathDelegate getPathDelegate)
		{
			this.getPathDelegate = getPathDelegate;
		}

		public PathWoodT(IEnumerable<T> items, GetPathDelegate getPathDelegate)
		{
			this.getPathDelegate = getPathDelegate;

			foreach (T item in items)
			{
				Include(item);
			}
		}

		public void Include(T item)
		{
			roots.Add(item);
			isDirty = true;
		}

		public static bool IsSubpath(string root, string path)
		{
			// The added separator keeps C:\ab from counting as under C:\a, and a path equal to the
			// root is not a subpath.
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
				root += Path.DirectorySeparatorChar;

			return Str.StartsWithIc(path, root);
		}

		public T[] GetWoodRoots()
		{
			FilterRoots();
			return roots.ToArray();
		}

		public string GetMaxDominator()
		{
			FilterRoots();
			if (roots.Count == 0)
				return null;

			// The climb starts at the first root's parent and moves up until every root lies under
			// the candidate; the result is null when no such path is found.
			string result = GetPath(roots[0]);
			result = FileUtils.GetParentName(result);
			while (result != null && !IsDominator(result))
			{
				result = FileUtils.GetParentName(result);
			}
			return result;
		}

		private bool IsDominator(string dominator)
		{
			foreach (T item in roots)
			{
				if (!PathWoodT<T>.IsSubpath(dominator, GetPath(item)))
					return false;
			}
			return true;
		}

		private int CompareAsPath(T x, T y)
		{
			string xs = GetPath(x);
			string ys = GetPath(y);
			xs = FileUtils.EnsureDirSeparator(xs);
			ys = FileUtils.EnsureDirSeparator(ys);
			// With separators added, an ancestor sorts before its descendants: C:\a\ against
			// C:\a\b\ gives -1.
			if (Str.StartsWithIc(xs, ys))
				return 1;
			if (Str.StartsWithIc(ys, xs))
				return -1;
			return string.Compare(xs, ys, StringComparison.InvariantCulture);
		}

		private void FilterRoots()
		{
			if (isDirty)
			{
				roots.Sort(CompareAsPath);

				List<T> newRoots = new List<T>(roots.Count);
				int i = 0;
				while (i < roots.Count)
				{
					string pathRoot = GetPath(roots[i]);

					newRoots.Add(roots[i]);
					++i;
					for (; i < roots.Count; i++)
					{
						// Every following item that equals or lies under the current root is
						// skipped; the first item outside it ends the run and becomes the next
						// root.
						if (!IsSubpath(pathRoot, GetPath(roots[i])) &&
							!FileUtils.ArePathsEqual(pathRoot, GetPath(roots[i])))
						{
							break;
						}
					}
				}
				roots = newRoots;

				isDirty = false;
			}
		}

		private string GetPath(T item)
		{
			return getPathDelegate(item);
		}
	}
}

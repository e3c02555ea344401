using System.Collections.Generic;

namespace PriveLix.Core
{
	public class PathWood : PathWoodT<string>
	{
		public PathWood()
			: base(GetPathImpl)
		{
		}

		public PathWood(IEnumerable<string> items)
			: base(items, GetPathImpl)
		{
		}

		/// <summary>
		/// The items no other item's path holds, their paths read by getPath.
		/// </summary>
		public static T[] GetWoodRoots<T>(IEnumerable<T> items, PathWoodT<T>.GetPathDelegate getPath)
		{
			return new PathWoodT<T>(items, getPath).GetWoodRoots();
		}

		private static string GetPathImpl(string item)
		{
			return item;
		}
	}
}

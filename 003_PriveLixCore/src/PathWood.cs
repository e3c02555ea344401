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

		private static string GetPathImpl(string item)
		{
			return item;
		}
	}
}

/*
 * IsSubpath tests, ignoring case, whether path lies under root. Root gets a trailing separator, so
 * with root C:\a, C:\ab fails and C:\a\x passes.
 */
using System.Globalization;
using Path=System.IO.Path;

namespace PriveLix.Core
{
	public static class PathWoodUtils
	{
		public static bool IsSubpath(string root, string path)
		{
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
				root+= Path.DirectorySeparatorChar;

			return path.StartsWith(root, true, CultureInfo.InvariantCulture);
		}
	}
}

/*
 * Restores a path's on-disk letter case, one element at a time from the root down. Any element
 * that cannot be matched, along with everything after it, is appended exactly as given.
 */
using System.IO;
using PriveLix.Utils;

namespace PriveLix.Core
{
	public class FileNameCaseResolver
	{
		public static string CorrectPath(string path)
		{
			return CorrectAbsolutePath(Path.GetFullPath(path));
		}

		private static string CorrectAbsolutePath(string path)
		{
			string[] elements = FileUtils.SplitIntoElements(path);
			string result = FileUtils.EnsureDirSeparator(elements[0]);
			int i = 1;
			for (; i < elements.Length; i++)
			{
				try
				{
					// The element serves as a search pattern; the first entry found replaces
					// result with its stored spelling.
					string[] possibleNames = Directory.GetFileSystemEntries(result, elements[i]);
					if (possibleNames.Length == 0)
						break;

					result = possibleNames[0];
				}
				catch (DirectoryNotFoundException)
				{
					break;
				}
			}

			// Use concatenation if we get wrong path in Directory.GetFileSystemEntries
			while(i < elements.Length)
				result = Path.Combine(result, elements[i++]);
			
			return result;
		}
	}
}

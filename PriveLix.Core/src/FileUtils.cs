/*
 * Declares a two-value file change type enumeration nested in FileUtils.
 */
namespace PriveLix.Core
{
	public class FileUtils
	{
		public enum FileChangeType { ctModified, ctRemoved }
	}
}

/*
 * Holds the product name as a compile-time string constant.
 */
namespace PriveLix.Core
{
	public class Constants
	{
		public const string ProductName = "PriveLix";
	}
}

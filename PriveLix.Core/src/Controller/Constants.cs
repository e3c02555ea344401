/*
 * Holds the product name, plain and with a leading ampersand.
 */
namespace Controller
{
	public class Constants
	{
		public const string ProductName = "PriveLix";
		public const string ProductNameWithAmpersand = "&PriveLix";
	}
}

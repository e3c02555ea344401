namespace ManagedSVN
{
	/// <summary>
	/// APR is a class that provides access to apr initialization
	/// and termination functions.
	/// </summary>
	public class APR
	{
		public static void Initialize()
		{
			Module1.apr_initialize();
		}

		public static void Terminate()
		{
			Module1.apr_terminate();
		}
	}
}

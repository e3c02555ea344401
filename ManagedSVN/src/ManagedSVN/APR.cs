namespace ManagedSVN
{
	/// <summary>
	/// APR is a class that provides access to apr initialization
	/// and termination functions. APR is loaded by the worker process only, so there is
	/// nothing to initialize or terminate in this process.
	/// </summary>
	public class APR
	{
		public static void Initialize()
		{
		}

		public static void Terminate()
		{
		}
	}
}

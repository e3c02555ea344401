using System;

namespace ManagedSVN
{
	/// <summary>
	/// Represents changes in particular path in log messages.
	/// </summary>
	public class LogChangedPath
	{
		public enum Action
		{
			/// <summary>
			/// Represents removed path in log message.
			/// </summary>
			Delete = 1,
			/// <summary>
			/// Represents added path in log message.
			/// </summary>
			Add    = 0,
			/// <summary>
			/// Represents replaced path in log message.
			/// </summary>
			Replace= 2,
			/// <summary>
			/// Represents modified path in log message.
			/// </summary>
			Modify = 3
		}

		/// <summary>
		/// Path to file or folder.
		/// </summary>
		public string path;
		/// <summary>
		/// Action for specified path.
		/// </summary>
		public Action action;
		/// <summary>
		/// Used only when action is Add.
		/// </summary>
		public string copyFrom;
		/// <summary>
		/// Used only when action is Add.
		/// </summary>
		public int copyRev;
	};

}

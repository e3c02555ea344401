using System;

namespace ManagedSVN
{
	/// <summary>
	/// This callback is used for get_info command. Will be called few times,
	/// while "svn info URL" recursively show all info about node and it's children.
	/// </summary>
	public delegate void GetInfoCallback(NodeInfo info);

	/// <summary>
	/// This callback is used for get_log command. Will be called once for each
	/// log message.
	/// </summary>
	public delegate void GetLogCallback(
		int revNum,
		String	author,
		String	log,
		DateTime date,
		LogChangedPath[] paths);

}

using System;

namespace ManagedSVN
{
	/// <summary>
	/// Represents node (file or folder) info.
	/// </summary>
	public class NodeInfo
	{
		/// <summary>
		/// Returns original path value.
		/// </summary>
		public string path;

		/// <summary>
		/// Returns url of node.
		/// </summary>
		public string url;

		/// <summary>
		/// Returns node revision number.
		/// </summary>
		public int revNum;

		/// <summary>
		/// Returns node kind (file or folder).
		/// </summary>
		public SvnNodeKind kind;

		/// <summary>
		/// Returns url of root node.
		/// </summary>
		public string repoUrl;

		/// <summary>
		/// Returns repository UUID.
		/// </summary>
		public string repoUUID;

		/// <summary>
		/// Returns revision in which node was last changed.
		/// </summary>
		public int lastChangedRev;

		/// <summary>
		/// Returns date of last changed revision.
		/// </summary>
		public DateTime lastChangedDate;

		/// <summary>
		/// Returns author of last changed revision.
		/// </summary>
		public string lastChangedAuth;
	}

}

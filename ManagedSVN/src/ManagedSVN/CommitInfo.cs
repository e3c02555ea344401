using System;

namespace ManagedSVN
{
	/// <summary>
	/// Contains information about committed revision.
	/// </summary>
	public class CommitInfo
	{
		/// <summary>
		/// Revision number.
		/// </summary>
		public int		Revision;
		/// <summary>
		/// Revision date.
		/// </summary>
		public DateTime	Date;
		/// <summary>
		/// Revision author.
		/// </summary>
		public String	Author;
		/// <summary>
		/// Might contain non-critical subversion error. But
		/// if PostCommitError is not null hook should not assume that operation was
		/// completely failed. Otherwise "commit succeeded but triggers failed"
		/// </summary>
		public String	PostCommitError;
	};
}

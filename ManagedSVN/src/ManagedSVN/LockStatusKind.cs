using System.Security.Principal;
using PriveLix.Utils;

namespace ManagedSVN
{
	/// <summary>
	/// Used when Client compare files.
	/// </summary>
	public enum LockStatusKind
	{
		/// <summary>
		/// File is not locked.
		/// </summary>
		None				= 0,
		/// <summary>
		/// File has NeedTheLock property set.
		/// </summary>
		NeedsLock			= 1,
		/// <summary>
		/// File is locked by some user.
		/// </summary>
		IsLocked			= 2,
	}
}

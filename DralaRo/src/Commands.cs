/*
 * Defines the numeric command identifiers as public integer constants grouped by scope. The high
 * byte marks the scope: 0x1 for solution, 0x3 for project, 0x9 for folder, 0x4 for item and 0x5
 * for code. The low byte of the shared actions keeps the same value across scopes, so show changes
 * is 0x01, history 0x04, disk browser 0x05 and repo browser 0x06 in every group. All values in the
 * class are distinct.
 */
namespace DralaRo
{
	public class Commands
	{
		/// <summary>
		/// Because these are const fields, callers compile the values in and must be rebuilt when a
		/// number changes.
		/// </summary>
		public const int QuickMenu					= 0x600;

		public const int SolutionShowChanges		= 0x101;
		public const int SolutionUpdate				= 0x102;
		public const int SolutionCommit				= 0x103;
		public const int SolutionShowHistory		= 0x104;
		public const int SolutionDiskBrowser		= 0x105;
		public const int SolutionRepoBrowser		= 0x106;
		public const int SolutionCreatePatch		= 0x107;
		public const int SolutionApplyPatch			= 0x108;
		public const int SolutionMerge				= 0x109;
		public const int SolutionUpdateToRevision	= 0x10A;
		public const int SolutionRevertChanges		= 0x10B;
		public const int CleanupWorkingCopy			= 0x10C;
		public const int ConfigureDirectories		= 0x10D;
		
		public const int Registration				= 0x10E;
		public const int AboutPriveLix				= 0x10F;

		public const int ProjectShowChanges			= 0x301;
		public const int ProjectShowHistory			= 0x304;
		public const int ProjectDiskBrowser			= 0x305;
		public const int ProjectRepoBrowser			= 0x306;
		public const int ProjectMerge				= 0x309;
		public const int ProjectRevert				= 0x30B;

		public const int FolderShowChanges			= 0x901;
		public const int FolderShowHistory			= 0x904;
		public const int FolderDiskBrowser			= 0x905;
		public const int FolderRepoBrowser			= 0x906;
		public const int FolderRevert				= 0x907;

		/// <summary>
		/// Blame takes low byte 0x03 here and in the code group.
		/// </summary>
		public const int ItemShowChanges			= 0x401;
		public const int ItemShowHistory			= 0x404;
		public const int ItemBlame					= 0x403;
		public const int ItemDiskBrowser			= 0x405;
		public const int ItemRepoBrowser			= 0x406;
		public const int ItemGetLock				= 0x409;
		public const int ItemReleaseLock			= 0x410;
		public const int ItemEditConflicts			= 0x41A;
		public const int ItemRevert					= 0x40B;
		public const int ItemRename					= 0x430;

		public const int CodeShowChanges			= 0x501;
		public const int CodeShowHistory			= 0x504;
		public const int CodeBlame					= 0x503;
		public const int CodeDiskBrowser			= 0x505;
		public const int CodeRepoBrowser			= 0x506;
		public const int CodeGetLock				= 0x509;
		public const int CodeReleaseLock			= 0x510;
		public const int CodeEditConflicts			= 0x51A;
		public const int CodeRevert					= 0x50B;

	}
}

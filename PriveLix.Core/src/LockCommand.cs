/*
 * Decides which targets the lock command applies to, and hands the LockSync operation of the
 * context's TortoiseSvn to the multi-target base. A target qualifies only if the base check
 * accepts it and it is either the working-copy root folder or a path whose text status is not
 * excluded.
 */
using PriveLix.VS.Interface;
using PriveLix.Utils;
using System.IO;
using ManagedSVN;

namespace PriveLix.Core
{
	/// <summary>
	/// Command that performs lock operation.
	/// </summary>	
	public class LockCommand : TortoiseMultiCommand
	{
		public LockCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
			: base(ctx.TortoiseSvn.LockSync, ctx, targetProvider)
		{
		}

		/// <inheritdoc />
		protected override bool IsApplicableForTarget( Target target )
		{
			if( !base.IsApplicableForTarget( target ) )
				return false;

			// The working-copy root folder is accepted without any status lookup.
			bool isRootPath = target.Kind == TargetKind.Folder &&
				FileUtils.ArePathsEqual( target.Path, Context.WcRootControl.GetWCRootDirectory() );
			if( isRootPath )
				return true;

			RawStatus rawStatus = Context.StatusProvider.GetStatus( target.Path ).RawStatus;
			switch( rawStatus.TextStatus )
			{
				case WcStatusKind.Deleted:
				case WcStatusKind.Replaced:
				case WcStatusKind.Conflicted:
				case WcStatusKind.External:
				case WcStatusKind.Unversioned:
				case WcStatusKind.Ignored:
				case WcStatusKind.Obstructed:
				case WcStatusKind.Missing:
				case WcStatusKind.Added:
				case WcStatusKind.Incomplete:
				case WcStatusKind.None:
				case WcStatusKind.Merged:
					return false;

				// Normal, Modified and any status not named above fall through to true.
				case WcStatusKind.Normal:
				case WcStatusKind.Modified:
				default:
					return true;
			}
		}
	}
}

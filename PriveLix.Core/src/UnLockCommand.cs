/*
 * Unlocks targets through TortoiseSVN's synchronous unlock and applies only to paths that have
 * locks.
 */
namespace PriveLix.Core {
	public class UnLockCommand : TortoiseMultiCommand {
		public UnLockCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
			: base(ctx.TortoiseSvn.UnLockSync, ctx, targetProvider)
		{
		}

		/// <summary>
		/// A lock count of 0 excludes the target, and 1 or more includes it.
		/// </summary>
		protected override bool IsApplicableForTarget(Target target) {
			int n = this.Context.StatusProvider.GetLocksCount(target.Path);
			return n > 0;
		}
	}
}

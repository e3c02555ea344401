/*
 * Blame command for one target, run through the Tortoise client's synchronous blame; only file
 * targets qualify, and the base's own check must pass as well.
 */
using PriveLix.VS.Interface;
using PriveLix.Utils;

namespace PriveLix.Core
{
	public class BlameCommand : TortoiseVirtualSingleCommand
	{
		public BlameCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
			: base(ctx.TortoiseSvn.BlameSync, ctx, targetProvider, false)
		{
		}

		protected override string CommandNamePattern
		{
			get { return "&Blame{0}..."; }
		}

		protected override bool IsApplicableForTarget(Target target)
		{
			if (target.Kind != TargetKind.File)
				return false;

			return base.IsApplicableForTarget(target);
		}
	}
}

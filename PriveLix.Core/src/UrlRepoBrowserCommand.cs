/*
 * Binds the context's TortoiseSvn RepoBrowserURL command to a single-target command that accepts
 * any target.
 */
using PriveLix.TSVN;
using PriveLix.VS.Interface;
using ManagedSVN;

namespace PriveLix.Core
{
	public class UrlRepoBrowserCommand : TortoiseSingleCommand
	{
		public UrlRepoBrowserCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
			: base(ctx.TortoiseSvn.RepoBrowserURL, ctx, targetProvider, false)
		{
		}

		protected override bool IsApplicableForTarget(Target target)
		{
			return true;
		}
	}
}

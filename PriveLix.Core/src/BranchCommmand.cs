/*
 * Runs the Tortoise client's branch operation on one target through the single-command base.
 */
namespace PriveLix.Core
{
    public class BranchCommmand : TortoiseSingleCommand
    {
        public BranchCommmand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx.TortoiseSvn.Branch, ctx, targetProvider, true)
        {
        }
    }
}

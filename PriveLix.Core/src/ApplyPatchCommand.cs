/*
 * Runs the Tortoise client's synchronous apply-patch on one target through the single-command
 * base.
 */
namespace PriveLix.Core
{
    public class ApplyPatchCommand : TortoiseSingleCommand
    {
        public ApplyPatchCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx.TortoiseSvn.ApplyPatchSync, ctx, targetProvider, true)
        {
        }
    }
}

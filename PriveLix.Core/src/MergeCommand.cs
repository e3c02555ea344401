/*
 * Runs the TortoiseSvn MergeSync operation through the single-command base class.
 */
namespace PriveLix.Core
{
    public class MergeCommand : TortoiseSingleCommand
    {
        public MergeCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx.TortoiseSvn.MergeSync, ctx, targetProvider, true)
        {
        }
    }
}

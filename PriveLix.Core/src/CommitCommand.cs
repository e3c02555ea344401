/*
 * Commit command that runs the context's TortoiseSVN CommitSync action on the targets.
 */
namespace PriveLix.Core
{
    public class CommitCommand : TortoiseMultiCommand
    {
        public CommitCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx.TortoiseSvn.CommitSync, ctx, targetProvider)
        {
        }
    }
}

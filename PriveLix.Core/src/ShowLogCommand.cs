/*
 * Single-target command that runs the log action from the context's TortoiseSvn object, with a
 * menu caption pattern holding a {0} placeholder.
 */
namespace PriveLix.Core
{
    public class ShowLogCommand : TortoiseVirtualSingleCommand
    {
        public ShowLogCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx.TortoiseSvn.LogSync, ctx, targetProvider, true)
        {
        }

        protected override string CommandNamePattern
        {
            get { return "Show &Log{0}..."; }
        }
    }
}

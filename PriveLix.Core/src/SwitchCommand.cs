/*
 * Switch command that runs the TortoiseSvn Switch action on a single command target.
 */
namespace PriveLix.Core
{
    public class SwitchCommand : TortoiseSingleCommand
    {
        public SwitchCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx.TortoiseSvn.Switch, ctx, targetProvider, true)
        {
        }
    }
}

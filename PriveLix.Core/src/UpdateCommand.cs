/*
 * Passes the client's Update method to TortoiseMultiCommand as its action.
 */
namespace PriveLix.Core
{
    public class UpdateCommand : TortoiseMultiCommand
    {
        public UpdateCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx.TortoiseSvn.Update, ctx, targetProvider)
        {
        }
    }
}

/*
 * Passes the client's UpdateToRevisionSync method to TortoiseMultiCommand as the action to run.
 */
namespace PriveLix.Core
{
    public class UpdateToRevisionCommand : TortoiseMultiCommand
    {
        public UpdateToRevisionCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx.TortoiseSvn.UpdateToRevisionSync, ctx, targetProvider)
        {
        }
    }
}

/*
 * Runs the create-patch action of TortoiseSvn on the targets the provider gives.
 */
namespace PriveLix.Core
{
    public class CreatePatchCommand : TortoiseMultiCommand
    {
        public CreatePatchCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx.TortoiseSvn.CreatePatchSync, ctx, targetProvider)
        {
        }
    }
}

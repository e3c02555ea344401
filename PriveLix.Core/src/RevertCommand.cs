/*
 * Revert command that runs the Tortoise synchronous revert on the provided targets, but offers it
 * only for targets whose integral status is Yellow or Red.
 */
namespace PriveLix.Core {
    public class RevertCommand : TortoiseMultiCommand {
        public RevertCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx.TortoiseSvn.RevertSync, ctx, targetProvider)
        {
        }

        protected override bool IsApplicableForTarget(Target target) {
            VisualStatus visualStatus = Context.StatusProvider.GetStatus(target.Path).IntegralStatus;
            return visualStatus == VisualStatus.Yellow || visualStatus == VisualStatus.Red;
        }
    }
}

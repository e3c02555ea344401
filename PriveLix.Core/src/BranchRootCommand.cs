/*
 * Runs the TortoiseSvn Branch operation through the single-command base, after refusing with a
 * warning when no primary root path exists. An Unversioned integral root state forces the status
 * to enabled, so the command can still be invoked and show that warning.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class BranchRootCommand : TortoiseSvnSingleCommand
    {
        public BranchRootCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx.TortoiseSvn.Branch, ctx, targetProvider)
        {
        }

        public override void Exec()
        {
            var wcRootSet = Context.WcRootControl.GetWCRoots();
            // With a null primary root the warning is shown and base.Exec is skipped, so no branch
            // dialog opens.
            if (wcRootSet.PrimaryRootPath is null)
            {
                Context.UIFactory.ShowEnhancedMessageBox("This command is not available because the solution file is not under version control.\r\n\r\nPlease execute the command for a specific working copy in the Pending Changes window or Solution Explorer.", VsIcon.Warning, "https://help.example/go/1026");
                return;
            }
            base.Exec();
        }

        public override CommandStatus GetStatus()
        {
            // Checked before base.GetStatus, which would otherwise decide the status for this
            // state.
            if (Context.WCRootInfoProvider.IntegralWcRootState is WcPathState.Unversioned)
                return CommandStatus.Enabled;

            return base.GetStatus();
        }

        protected override bool ShouldRunModal(Target target)
        {
            // True for every target.
            return true;
        }
    }
}

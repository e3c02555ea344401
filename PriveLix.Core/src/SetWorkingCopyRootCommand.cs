/*
 * Command that opens the working copy root dialog and hands it, the command context and the main
 * window to a controller that runs the interaction. It is enabled for unversioned, versioned and
 * cleanup-required roots. It is unsupported when the base status is not Enabled or an upgrade is
 * required, and it throws for any other state.
 */
using PriveLix.UI;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class SetWorkingCopyRootCommand : VisualStudioCommand
    {
        public SetWorkingCopyRootCommand(CommandContext ctx)
            : base(ctx)
        {
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        public override void Exec ()
        {
            // The dialog is disposed once controller.Exec returns.
            using (WorkingCopyRootDialog wcRootDialog = new WorkingCopyRootDialog())
            {
                SetWorkingCopyRootController controller = new SetWorkingCopyRootController(wcRootDialog, this.Context, this.Context.VisualStudio.GetMainWindow());
                controller.Exec();
            }
        }

        public override CommandStatus GetStatus ()
        {
            // Any base status other than Enabled is reported as UnSupported rather than passed
            // through.
            if (base.GetStatus () != CommandStatus.Enabled)
            {
                return CommandStatus.UnSupported;
            }
            switch (Context.Coordinator.WcRootPathState)
            {
                case WcPathState.Unversioned:
                    return CommandStatus.Enabled;
                case WcPathState.Versioned:
                    return CommandStatus.Enabled;
                case WcPathState.CleanupRequired:
                    return CommandStatus.Enabled;
                case WcPathState.UpgradeRequired:
                    return CommandStatus.UnSupported;
                default :
                    throw new System.Exception("Unknown wc root path state");
            }
        }
    }
}

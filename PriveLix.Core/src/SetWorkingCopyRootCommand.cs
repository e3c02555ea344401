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
            using (WorkingCopyRootDialog wcRootDialog = new WorkingCopyRootDialog())
            {
                SetWorkingCopyRootController controller = new SetWorkingCopyRootController(wcRootDialog, this.Context, this.Context.VisualStudio.GetMainWindow());
                controller.Exec();
            }
        }

        public override CommandStatus GetStatus ()
        {
            if (base.GetStatus () != CommandStatus.kCommandStatusSupportedAndEnabled)
            {
                return CommandStatus.kCommandStatusNotSupported;
            }
            switch (Context.Coordinator.WcRootPathState)
            {
                case WcPathState.Unversioned:
                    return CommandStatus.kCommandStatusSupportedAndEnabled;
                case WcPathState.Versioned:
                    return CommandStatus.kCommandStatusSupportedAndEnabled;
                case WcPathState.CleanupRequired:
                    return CommandStatus.kCommandStatusSupportedAndEnabled;
                case WcPathState.UpgradeRequired:
                    return CommandStatus.kCommandStatusNotSupported;
                default :
                    throw new System.Exception("Unknown wc root path state");
            }
        }
    }
}

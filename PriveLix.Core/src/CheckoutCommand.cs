/*
 * Runs a TortoiseSVN checkout as a modal command, using the provider's target when one is
 * available and otherwise the Visual Studio projects directory, then restarts subsystems once the
 * modal run has finished.
 */
using PriveLix.VS.Interface;
using PriveLix.TSVN;

namespace PriveLix.Core
{
    public class CheckoutCommand : ModalVSCommand
    {
        private ICommandTargetProvider targetProvider;

        public CheckoutCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx)
        {
            this.targetProvider = targetProvider;
        }

        /// <summary>
        /// Enabled regardless of selection or repository status; no target or status check is made
        /// here.
        /// </summary>
        public override CommandStatus GetStatus()
        {
            return CommandStatus.Enabled;
        }

        public override ITortoiseExecutor GetExecutor()
        {
            
            //First try to use selection
            if (targetProvider.Available)
                return Context.TortoiseSvn.Checkout(targetProvider.Target);
            //Otherwise use default projects directory
            else
                return Context.TortoiseSvn.Checkout(Context.VisualStudio.GetProjectsDirectory());
        }

        public override void Exec()
        {
            base.Exec();

            //Restart subsystems
            Context.Coordinator.RestartSubsystems();
        }
    }
}

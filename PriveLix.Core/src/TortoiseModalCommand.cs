/*
 * Modal command that builds a Tortoise executor by applying a delegate to the provider's target
 * path, and shows itself only when that target has a known, non-ignored repository status.
 */
using PriveLix.VS.Interface;
using PriveLix.TSVN;

namespace PriveLix.Core
{
    public class TortoiseModalCommand : ModalVSCommand
    {
        private ICommandTargetProvider targetProvider;
        public delegate ITortoiseExecutor Executor(string path);
        private Executor executor;

        public TortoiseModalCommand(Executor executor, CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx)
        {
            this.targetProvider = targetProvider;
            this.executor = executor;
        }

        public override ITortoiseExecutor GetExecutor()
        {
            // The delegate receives the provider's Target unchanged, including null.
            return executor(targetProvider.Target);
        }

        public override CommandStatus GetStatus()
        {
            //Restricted by VS
            if(base.GetStatus() != CommandStatus.Enabled || !targetProvider.Available)
                return CommandStatus.Invisible;

            //We need repository information
            switch(Context.StatusProvider.GetStatus(targetProvider.Target))
            {
                // Unknown or Ignored paths hide the command; any other status enables it.
                case VisualStatus.Unknown:
                case VisualStatus.Ignored:
                    return CommandStatus.Invisible;
                default:
                    return CommandStatus.Enabled;
            }
        }
    }
}

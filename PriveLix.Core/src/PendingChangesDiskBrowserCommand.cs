/*
 * Disk browser command for the pending changes window. It is enabled whenever the target provider
 * yields at least one target and invisible otherwise. It accepts every target without filtering.
 */
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class PendingChangesDiskBrowserCommand : DiskBrowserCommand
    {
        public PendingChangesDiskBrowserCommand(CommandContext ctx, ICommandTargetProvider targetProvider, IExternalCommandExecutor executor)
            : base(ctx, targetProvider, executor)
        {
        }

        public override CommandStatus GetStatus ()
        {
            if (TargetProvider.GetTargets().Length > 0)
            {
                return CommandStatus.Enabled;
            }
            return CommandStatus.Invisible;
        }

        protected override bool IsApplicableForTarget(Target target)
        {
            return true;
        }
    }
}

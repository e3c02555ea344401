/*
 * Brings the pending changes window to the front. GetStatus returns Enabled unconditionally, so
 * this command is never disabled.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class PendingCommitsCommand : VisualStudioCommand
    {
        public PendingCommitsCommand(CommandContext ctx) : base(ctx) { }

        public override void Exec() // throws
        {
            Context.VisualStudio.PendingChangesWindow.Activate();
        }

        public override CommandStatus GetStatus() // throws
        {
            return CommandStatus.Enabled;
        } 
    }
}

/*
 * Command that activates the Visual Studio pending changes window when run. It reports itself
 * enabled in every context.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class PendingChangesCommand : VisualStudioCommand
    {
        public PendingChangesCommand ( CommandContext ctx )
            : base ( ctx )
        {
        }

        public override void Exec ()
        {
            Context.VisualStudio.PendingChangesWindow.Activate();
        }

        public override CommandStatus GetStatus ()
        {
            return CommandStatus.Enabled;
        }
    }
}

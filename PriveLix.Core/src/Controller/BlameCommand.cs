/*
 * Runs a Subversion blame on the active document: all open documents are saved first, then the
 * executor that the TortoiseSvn integration builds for the document's file name is started.
 */
namespace Controller
{
    public class BlameCommand : VisualStudioIntegration.VisualStudioCommand
    {
        public BlameCommand(VisualStudioIntegration.CommandContext ctx)
            : base(ctx)
        {
        }

        public override void Exec()
        {
            Context.VisualStudio.SaveAll();
            PriveLix.TSVN.ITortoiseExecutor blame =
                Context.TortoiseSvn.BlameSync(Context.VisualStudio.GetActiveDocumentFileName());
            blame.Start();
        }

        public override VisualStudioIntegration.CommandStatus GetStatus()
        {
            // Always enabled, overriding the base rule that disables a command while no solution
            // is open.
            return VisualStudioIntegration.CommandStatus.Enabled;
        }
    }
}

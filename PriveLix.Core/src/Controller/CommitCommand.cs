/*
 * Commits the active document: the GetExecutor override of ModalVSCommand returns the commit
 * executor built from the document's file name and starts nothing itself, and status stays Enabled
 * even with no solution open.
 */
using VisualStudioIntegration;

namespace Controller
{
    public class CommitCommand : PriveLix.Core.ModalVSCommand
    {
        public CommitCommand(CommandContext ctx)
            : base(ctx)
        {
        }

        public override TortoiseIntegration.IExecutor2 GetExecutor()
        {
            return Context.TortoiseSvn.CommitSync(Context.VisualStudio.GetActiveDocumentFileName());
        }

        public override VisualStudioIntegration.CommandStatus GetStatus()
        {
            return VisualStudioIntegration.CommandStatus.Enabled;
        }
    }
}

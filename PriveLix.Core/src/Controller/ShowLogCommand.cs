/*
 * Shows the Subversion log of the active document: the GetExecutor override of ModalVSCommand
 * returns the log executor for the document's file name, and status is always Enabled.
 */
using TortoiseIntegration;

namespace Controller
{
    public class ShowLogCommand : PriveLix.Core.ModalVSCommand
    {
        public ShowLogCommand(VisualStudioIntegration.CommandContext ctx)
            : base(ctx)
        {
        }

        public override IExecutor2 GetExecutor()
        {
            return Context.TortoiseSvn.LogSync(Context.VisualStudio.GetActiveDocumentFileName());
        }

        public override VisualStudioIntegration.CommandStatus GetStatus()
        {
            return VisualStudioIntegration.CommandStatus.Enabled;
        }
    }
}

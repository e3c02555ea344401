/*
 * Reverts the active document: the GetExecutor override of ModalVSCommand returns the revert
 * executor for the document's file name, and status is Enabled even with no solution open.
 */
using TortoiseIntegration;

namespace Controller
{
    public class RevertCommand : PriveLix.Core.ModalVSCommand
    {
        public RevertCommand(VisualStudioIntegration.CommandContext ctx)
            : base(ctx)
        {
        }

        public override IExecutor2 GetExecutor()
        {
            return Context.TortoiseSvn.RevertSync(Context.VisualStudio.GetActiveDocumentFileName());
        }

        public override VisualStudioIntegration.CommandStatus GetStatus()
        {
            return VisualStudioIntegration.CommandStatus.Enabled;
        }
    }
}

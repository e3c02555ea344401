/*
 * Releases the lock on the active document: the GetExecutor override of ModalVSCommand returns the
 * unlock executor for the document's file name, and status is always Enabled.
 */
using TortoiseIntegration;

namespace Controller
{
    public class UnLockCommand : PriveLix.Core.ModalVSCommand
    {
        public UnLockCommand(VisualStudioIntegration.CommandContext ctx)
            : base(ctx)
        {
        }

        public override IExecutor2 GetExecutor()
        {
            return
                Context.TortoiseSvn.UnLockSync(Context.VisualStudio.GetActiveDocumentFileName());
        }

        public override VisualStudioIntegration.CommandStatus GetStatus()
        {
            return VisualStudioIntegration.CommandStatus.Enabled;
        }
    }
}

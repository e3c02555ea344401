/*
 * Locks the active document: the GetExecutor override of ModalVSCommand returns the lock executor
 * built from the document's file name, and the command reports Enabled whether or not a solution
 * is open.
 */
using TortoiseIntegration;

namespace Controller
{
    public class LockCommand : PriveLix.Core.ModalVSCommand
    {
        public LockCommand(VisualStudioIntegration.CommandContext ctx)
            : base(ctx)
        {
        }

        public override IExecutor2 GetExecutor()
        {
            return Context.TortoiseSvn.LockSync(Context.VisualStudio.GetActiveDocumentFileName());
        }

        public override VisualStudioIntegration.CommandStatus GetStatus()
        {
            return VisualStudioIntegration.CommandStatus.Enabled;
        }
    }
}

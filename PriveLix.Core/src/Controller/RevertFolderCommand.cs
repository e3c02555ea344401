/*
 * Reverts the folder selected in the solution tree: the GetExecutor override of ModalVSCommand
 * returns a revert executor for the selected item's directory, and the command shows only for
 * physical folders.
 */
using TortoiseIntegration;
using PriveLix.Core;

namespace Controller
{
    public class RevertFolderCommand : ModalVSCommand
    {
        public RevertFolderCommand(VisualStudioIntegration.CommandContext ctx)
            : base(ctx)
        {
        }

        public override IExecutor2 GetExecutor()
        {
            // GetDirectoryName of C:\a\b\ is C:\a\b but of C:\a\b is C:\a, so a trailing separator
            // decides which folder is reverted.
            string path = System.IO.Path.GetDirectoryName(Context.VisualStudio.GetSelectedItemFullName());
            return Context.TortoiseSvn.RevertSync(path);
        }

        public override VisualStudioIntegration.CommandStatus GetStatus()
        {
            return FolderCommandHelper.GetFolderCommandStatus(Context.VisualStudio);
        }
    }
}

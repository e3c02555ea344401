/*
 * Shows the Subversion log of the folder selected in the solution tree: the GetExecutor override
 * returns a log executor for the selected item's directory, and the command shows only for
 * physical folders.
 */
using TortoiseIntegration;
using PriveLix.Core;

namespace Controller
{
    public class ShowLogFolderCommand : ModalVSCommand
    {
        public ShowLogFolderCommand(VisualStudioIntegration.CommandContext ctx)
            : base(ctx)
        {
        }

        public override IExecutor2 GetExecutor()
        {
            string fullname = Context.VisualStudio.GetSelectedItemFullName();
            return Context.TortoiseSvn.LogSync(System.IO.Path.GetDirectoryName(fullname));
        }

        public override VisualStudioIntegration.CommandStatus GetStatus()
        {
            return FolderCommandHelper.GetFolderCommandStatus(Context.VisualStudio);
        }
    }
}

/*
 * Shows working-copy changes for the folder selected in the solution tree through the repository
 * status executor built for its directory; the command is visible only for physical folders.
 */
using TortoiseIntegration;
using PriveLix.Core;

namespace Controller
{
    public class ShowChangesFolderCommand : ModalVSCommand
    {
        public ShowChangesFolderCommand(VisualStudioIntegration.CommandContext ctx)
            : base(ctx)
        {
        }

        public override IExecutor2 GetExecutor()
        {
            string fullname = Context.VisualStudio.GetSelectedItemFullName();
            // The last path segment is removed, so only a trailing separator keeps the selected
            // folder itself.
            return Context.TortoiseSvn.RepoStatusSync(System.IO.Path.GetDirectoryName(fullname));
        }

        public override VisualStudioIntegration.CommandStatus GetStatus()
        {
            return FolderCommandHelper.GetFolderCommandStatus(Context.VisualStudio);
        }
    }
}

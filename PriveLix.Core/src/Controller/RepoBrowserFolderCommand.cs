/*
 * Opens the repository browser for the folder selected in the solution tree after saving all
 * documents, and shows only for physical folders.
 */
namespace Controller
{
    public class RepoBrowserFolderCommand : VisualStudioIntegration.VisualStudioCommand
    {
        public RepoBrowserFolderCommand(VisualStudioIntegration.CommandContext ctx)
            : base(ctx)
        {
        }

        public override void Exec()
        {
            Context.VisualStudio.SaveAll();

            // A name ending in a separator, like C:\a\b\, yields the folder itself, C:\a\b;
            // without the separator GetDirectoryName yields the parent.
            PriveLix.TSVN.ITortoiseExecutor showRepoBrowser = Context.TortoiseSvn.RepoBrowserPath(
                System.IO.Path.GetDirectoryName(Context.VisualStudio.GetSelectedItemFullName()));

            showRepoBrowser.Start();
        }

        public override VisualStudioIntegration.CommandStatus GetStatus()
        {
            return PriveLix.Core.FolderCommandHelper.GetFolderCommandStatus(Context.VisualStudio);
        }
    }
}

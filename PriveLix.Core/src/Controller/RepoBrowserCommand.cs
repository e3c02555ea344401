/*
 * Opens the repository browser for the active document after saving all documents; the file path
 * itself is passed, whereas the folder variant passes a directory, and status is always Enabled.
 */
namespace Controller
{
    public class RepoBrowserCommand : VisualStudioIntegration.VisualStudioCommand
    {
        public RepoBrowserCommand(VisualStudioIntegration.CommandContext ctx)
            : base(ctx)
        {
        }

        public override void Exec()
        {
            Context.VisualStudio.SaveAll();

            PriveLix.TSVN.ITortoiseExecutor showRepoBrowser =
                Context.TortoiseSvn.RepoBrowserPath(Context.VisualStudio.GetActiveDocumentFileName());

            showRepoBrowser.Start();
        }

        public override VisualStudioIntegration.CommandStatus GetStatus()
        {
            return VisualStudioIntegration.CommandStatus.Enabled;
        }
    }
}

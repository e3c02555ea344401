/*
 * Shows a diff of the active document: saving all documents first makes the comparison use the
 * text in the editor, then the Diff executor built for the file name is started.
 */
namespace Controller
{
    public class ShowChangesCommand : VisualStudioIntegration.VisualStudioCommand
    {
        public ShowChangesCommand(VisualStudioIntegration.CommandContext ctx)
            : base(ctx)
        {
        }

        public override void Exec()
        {
            Context.VisualStudio.SaveAll();

            PriveLix.TSVN.ITortoiseExecutor diff =
                Context.TortoiseSvn.Diff(Context.VisualStudio.GetActiveDocumentFileName());

            diff.Start();
        }

        public override VisualStudioIntegration.CommandStatus GetStatus()
        {
            return VisualStudioIntegration.CommandStatus.Enabled;
        }
    }
}

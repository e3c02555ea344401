/*
 * Opens the conflict editor on the active document: saving all documents first puts the current
 * editor text on disk, then the executor the TortoiseSvn integration returns for the file name is
 * started; status is always Enabled.
 */
namespace Controller
{
    public class EditConflictsCommand : VisualStudioIntegration.VisualStudioCommand
    {
        public EditConflictsCommand(VisualStudioIntegration.CommandContext ctx)
            : base(ctx)
        {
        }

        public override void Exec()
        {
            Context.VisualStudio.SaveAll();

            PriveLix.TSVN.ITortoiseExecutor editConf =
                Context.TortoiseSvn.ConflictEditorSync(Context.VisualStudio.GetActiveDocumentFileName());
            editConf.Start();
        }

        public override VisualStudioIntegration.CommandStatus GetStatus()
        {
            return VisualStudioIntegration.CommandStatus.Enabled;
        }
    }
}

/*
 * Shows the active document in Windows Explorer with the file selected, after saving all
 * documents; when the name is not an existing file, a message naming it goes to the logger
 * instead.
 */
using System.IO;

namespace Controller
{
    public class DiskBrowserEditorCommand : VisualStudioIntegration.VisualStudioCommand
    {
        public PriveLix.Utils.IExternalCommandExecutor executor;

        public DiskBrowserEditorCommand(VisualStudioIntegration.CommandContext ctx)
            : base(ctx)
        {
            executor = new PriveLix.Utils.ExternalCommandExecutor("explorer");
        }

        public override void Exec()
        {
            Context.VisualStudio.SaveAll();
            string fileName = Context.VisualStudio.GetActiveDocumentFileName();

            // File.Exists is also false for a null or empty name, so those cases reach the message
            // too.
            if (File.Exists(fileName))
            {
                // Explorer's /select switch opens the containing folder with this file
                // highlighted.
                executor.Run(" /select, " + fileName);
            }
            else
            {
                Context.Logger.ShowMessage("File \"" + fileName + "\" doesn't exist.");
            }
        }

        public override VisualStudioIntegration.CommandStatus GetStatus()
        {
            return VisualStudioIntegration.CommandStatus.Enabled;
        }
    }
}

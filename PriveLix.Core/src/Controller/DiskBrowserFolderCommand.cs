/*
 * Opens Windows Explorer at the directory of the item selected in the solution tree, after saving
 * all documents; it shows only for physical folders and logs a message when the path is neither a
 * file nor a directory.
 */
using System.IO;
using IExecutor = PriveLix.Utils.IExternalCommandExecutor;
using Executor = PriveLix.Utils.ExternalCommandExecutor;
using VisualStudioIntegration;

namespace Controller
{
    public class DiskBrowserFolderCommand : VisualStudioCommand
    {
        public IExecutor executor;

        public DiskBrowserFolderCommand(CommandContext ctx)
            : base(ctx)
        {
            executor = new Executor("explorer");
        }

        public override void Exec()
        {
            Context.VisualStudio.SaveAll();
            string fileName = Context.VisualStudio.GetSelectedItemFullName();

            if (File.Exists(fileName) || Directory.Exists(fileName))
            {
                // GetDirectoryName drops the last segment: C:\a\b\ gives C:\a\b, the folder
                // itself, but C:\a\b gives its parent C:\a.
                executor.Run(Path.GetDirectoryName(fileName));
            }
            else
            {
                Context.Logger.ShowMessage("File \"" + fileName + "\" doesn't exist.");
            }
        }

        public override CommandStatus GetStatus()
        {
            return PriveLix.Core.FolderCommandHelper.GetFolderCommandStatus(Context.VisualStudio);
        }
    }
}

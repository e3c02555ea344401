/*
 * Renames the solution from Solution Explorer. GetStatus enables the command only when exactly one
 * item is selected and its project type is Solution. Exec asks for the new name in a dialog owned
 * by the Visual Studio main window. A name resolving to the same full path as the old one counts
 * as no change; otherwise Visual Studio renames the selected item.
 */
using ManagedSVN;
using System.Windows.Forms;

using PriveLix.UI;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class RenameItemCommand : VisualStudioCommand
    {
        public RenameItemCommand(CommandContext ctx) : base(ctx) { }

        public override void Exec() // throws
        {
            SolutionExplorerSelection selection = Context.VisualStudio.SolutionExplorer.GetSelection();
            if (selection.SelectedItems.Length != 1)
                return; // should not happen

            // Rename Solution Item
            string oldFileName = selection.SelectedItems[0].Filename;

            RenameFileDialog dialog = new RenameFileDialog();
            dialog.OldFileName = oldFileName;

            if (dialog.ShowDialog(Context.VisualStudio.GetMainWindow()) == DialogResult.OK)
            {
                string newFileName = dialog.NewFileName;
                // Both names pass through GetFullPath first, so a relative entry that resolves to
                // the old file's full path is also treated as unchanged.
                if (FileUtils.ArePathsEqual(System.IO.Path.GetFullPath(newFileName), System.IO.Path.GetFullPath(oldFileName)))
                    return; // no changes made

                Context.VisualStudio.RenameSelectedItem(newFileName);
            }
        }

        public override CommandStatus GetStatus() // throws
        {
            SolutionExplorerSelection selection = Context.VisualStudio.SolutionExplorer.GetSelection();
            return selection.SelectedItems.Length == 1 &&
                   selection.SelectedItems[0].ProjectType == ProjectType.Solution ?
                        CommandStatus.Enabled : CommandStatus.Disabled;
        }
    }
}

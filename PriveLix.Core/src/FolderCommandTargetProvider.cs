using PriveLix.VS.Interface;
using System.IO;
using PriveLix.Utils;

namespace PriveLix.Core
{
    /// <summary>
    /// Provide Target as currently selected folder in solution explorer only.
    /// Available if currently selected folder only.
    /// </summary>
    public class FolderCommandTargetProvider : ICommandTargetProvider
    {
        private CommandContext ctx;
        public FolderCommandTargetProvider(CommandContext ctx)
        {
            this.ctx = ctx;
        }

        public string Target
        {
            get 
            {
                //If its a folder return it's directory
                SolutionExplorerSelection selection = ctx.VisualStudio.GetSolutionExplorerSelection();

                //If it is not folder return null
                if (selection.ItemType != ItemType.Folder)
                    return null;

                //Returns files directory
                return Path.GetDirectoryName(selection.Filename);
            }
        }

        public bool Available
        {
            get 
            {
                SolutionExplorerSelection selection = ctx.VisualStudio.GetSolutionExplorerSelection();
                return selection.ItemType == ItemType.Folder;
            }
        }
    }
}

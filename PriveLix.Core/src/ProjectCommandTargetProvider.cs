using PriveLix.VS.Interface;
using PriveLix.Utils;

namespace PriveLix.Core
{
    /// <summary>
    /// Provides command target as the selected project/solution...
    /// If some of the files inside project is selected return the selected project/solution...
    /// </summary>
    public class ProjectCommandTargetProvider : ICommandTargetProvider
    {
        private CommandContext ctx;
        public ProjectCommandTargetProvider(CommandContext ctx)
        {
            this.ctx = ctx;
        }

        public string Target
        {
            get 
            {
                //If its a solution or project return it's directory
                SolutionExplorerSelection selection = ctx.VisualStudio.GetSolutionExplorerSelection();

                //If it is not project or solution return null
                if (selection.ItemType != ItemType.Project && selection.ItemType != ItemType.Solution)
                    return null;

                //Returns project/solution directory
                return FileUtils.GetProjectDirectory(selection.Filename);
            }
        }

        /// <summary>
        /// This provider is always available.
        /// </summary>
        public bool Available
        {
            get { return true; }
        }

    }
}

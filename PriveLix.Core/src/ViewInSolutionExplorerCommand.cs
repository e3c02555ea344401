/*
 * Menu command that activates Solution Explorer and, for a single file target, selects the
 * solution item that best stands for that file. Matches from FindSolutionItem are ranked by
 * project membership, with a non-link candidate also able to replace a link. If there are no
 * matches, the root item of the deepest project directory that contains the file is used. If the
 * chosen item cannot be selected, its project root is tried instead.
 */
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class ViewInSolutionExplorerCommand : TargettedCommand
    {
        /// <summary>
        /// membershipComparer is built from this array order, and IsBetterMatch prefers a candidate
        /// the comparer places after the current match.
        /// </summary>
        static readonly ProjectMembership[] membershipOrder = new ProjectMembership[] { ProjectMembership.ExcludedFromProject, ProjectMembership.ImplicitlyInProjectWithWildcard, ProjectMembership.ImplicitlyInProject, ProjectMembership.ExplicitlyInProject };
        static readonly EnumComparer<ProjectMembership> membershipComparer = new EnumComparer<ProjectMembership>(membershipOrder);

        public ViewInSolutionExplorerCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx, targetProvider)
        {
        }

        public override void Exec()
        {
            ISolutionExplorer solutionExplorer = Context.VisualStudio.SolutionExplorer;
            solutionExplorer.Activate();
            Target[] targets = TargetProvider.GetTargets();
            if (targets.Length == 1)
            {
                IHierarchyItem match = FindItem(Context.VisualStudio, targets[0].Path);
                if (match != null)
                    SelectItemOrRoot(solutionExplorer, match);
            }
        }

        public override CommandStatus GetStatus()
        {
            CommandStatus ret = base.GetStatus();

            // Any status other than Enabled, including Disabled, becomes Invisible.
            if(ret != CommandStatus.Enabled)
                return CommandStatus.Invisible;        // To get rid of noise

            return ret;
        }

        protected override bool IsApplicableForTarget(Target target)
        {
            return target.Kind == TargetKind.File;
        }

        protected override bool IsMultiSelectionSupported()
        {
            return false;
        }

        /// <summary>
        /// Returns true when match1 ranks higher by membership. It also returns true when match2 is
        /// a link and match1 is not, whatever match1's membership rank.
        /// </summary>
        private static bool IsBetterMatch(SolutionItemMatch match1, SolutionItemMatch match2)
        {
            if (membershipComparer.Compare(match1.Membership, match2.Membership) > 0)
                return true;

            if (match2.IsLink && !match1.IsLink)
                return true;

            return false;
        }

        private static IHierarchyItem FindItem(IVisualStudio visualStudio, string path)
        {
            SolutionItemMatch[] matches = visualStudio.FindSolutionItem(path);
            SolutionItemMatch match = null;
            foreach (SolutionItemMatch candidate in matches)
            {
                // The first candidate is taken as it is; each later one replaces it only when
                // IsBetterMatch says so, so ties keep the earlier match.
                if (match == null || IsBetterMatch(candidate, match))
                    match = candidate;
            }

            if (match != null)
                return match.Item;

            ProjectDirectoryInfo[] projectDirectories = visualStudio.GetSolutionProjectDirectories();
            ProjectDirectoryInfo bestMatch = null;
            foreach (ProjectDirectoryInfo projectDirectory in projectDirectories)
            {
                if (FileUtils.IsPathDescendant(projectDirectory.ProjectDirectory, path))
                {
                    // Among directories that contain the file, one nested inside the current best
                    // replaces it, so the deepest wins; e.g. for C:\s\a\b\f.cs, C:\s\a\b beats
                    // C:\s\a.
                    if (bestMatch == null || FileUtils.IsPathDescendant(bestMatch.ProjectDirectory, projectDirectory.ProjectDirectory))
                        bestMatch = projectDirectory;
                }
            }
            if (bestMatch != null)
                return bestMatch.RootItem;

            return null;
        }

        private static bool SelectItemOrRoot(ISolutionExplorer solutionExplorer, IHierarchyItem item)
        {
            if (solutionExplorer.SelectItem(item))
                return true;

            // A root item has nothing higher to fall back to, so false is returned; Exec ignores
            // the result.
            if (item.IsRoot())
                return false;

            return solutionExplorer.SelectItem(item.GetRoot());
        }
    }
}

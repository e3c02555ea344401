/*
 * Adds Solution Explorer selections to Subversion. If the first selected item is a project or
 * project item, exactly one such item is allowed, and FileOpHelper.DoAddProject adds it with the
 * ignore patterns for its project type. Any other selection is turned into paths by the target
 * provider and added one by one through a single ManagedSVN Client. Every path must lie under the
 * working copy root from WcRootControl; otherwise a message is shown instead. GetStatus enables
 * the command only for a versioned working copy root whose targets are all ignored or unknown to
 * the status provider.
 */
using ManagedSVN;
using System;
using System.IO;

using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class AddItemsFromSolutionExplorerCommand : VisualStudioCommand
    {
        /// <summary>
        /// Supplies the targets added by the path-based branch of Exec and the targets checked in
        /// GetStatus.
        /// </summary>
        private ICommandTargetProvider targetProvider;
        /// <summary>
        /// Maps a project's type GUID to the ignore patterns passed to DoAddProject.
        /// </summary>
        private IIgnoresProvider ignoresProvider;

        public AddItemsFromSolutionExplorerCommand(CommandContext ctx, ICommandTargetProvider targetProvider, IIgnoresProvider ignoresProvider)
            : base(ctx)
        {
            this.targetProvider = targetProvider;
            this.ignoresProvider = ignoresProvider;
        }

        public override void Exec() // throws
        {
            SolutionExplorerSelection selection = Context.VisualStudio.SolutionExplorer.GetSelection();

            // An empty selection only shows a message, and nothing is added.
            if (selection.SelectedItems.Length == 0)
            {
                Context.Logger.ShowMessage("No items selected in Solution Explorer.");
                return;
            }

            // Add project to SVN
            if (selection.SelectedItems[0].ItemType == ItemType.Project ||
                selection.SelectedItems[0].ItemType == ItemType.ProjectItem)
            {
                // Only the first selected item's type picks the branch, so a multi-item selection
                // that starts with a project is refused here rather than being added as plain
                // paths.
                if (selection.SelectedItems.Length != 1)
                {
                    Context.Logger.ShowMessage("Please add only one project at a time.");
                    return;
                }

                ProjectInfo projectInfo = Context.VisualStudio.SolutionExplorer.GetSelectedProjectInfo();
                string wcRootDir = Context.WcRootControl.GetWCRootDirectory();
                // The project file itself, not its folder, is tested against the working copy
                // root. A project outside it is refused, with guidance on setting the root.
                if (!FileUtils.IsPathDescendant(wcRootDir, projectInfo.ProjectFileName))
                {
                    Context.Logger.ShowMessage(
                        "Project cannot be added to Subversion because it is out of working copy.\n" +
                        "Please setup working copy root using PriveLix -> Set Working Copy Root menu.");
                    return;
                }

                string[] ignores = ignoresProvider.GetProjectIgnores(projectInfo.TypeGUID);

                FileOpHelper.DoAddProject(projectInfo.ProjectFileName, projectInfo.Files, ignores, 
                    wcRootDir, Context.Logger);

                return;
            }

            // Any other first item type falls through to path-based adding of every target the
            // provider returns.
            Add(Target.ToPathArray(targetProvider.GetTargets()));
        }

        /// <summary>
        /// Adds each path with one shared Client. A path outside the working copy root is skipped
        /// with a message. A null parent list or an SVN administrative directory name stops the
        /// whole loop, leaving the remaining paths unprocessed.
        /// </summary>
        private void Add(string[] paths)
        {
            string wcRootDir = Context.WcRootControl.GetWCRootDirectory();

            using (Client client = new Client())
            {
                foreach (string path in paths)
                {
                    if (!FileUtils.IsPathDescendant(wcRootDir, path))
                    {
                        Context.Logger.ShowMessage(FileOpPrompts.NotAddedBecauseOutOfWc(path, Directory.Exists(path)));
                        continue;
                    }

                    // All later SVN calls use the case-corrected path rather than the path as
                    // given.
                    string correctParentPath = FileNameCaseResolver.CorrectPath(path);

                    string[] parents = FileOpHelper.GetUnversionedParents(client, wcRootDir, correctParentPath);
                    // A null result ends the whole Add, not only the current path.
                    if (parents == null)
                        return;

                    foreach (string parent in parents)
                    {
                        // refuse to proceed for administrative directories
                        if (Client.IsSVNAdmDir(FileUtils.GetFileName(parent)))
                        {
                            return;
                        }

                        // treat IgnoredAsExplicit as Added: too many problems otherwise
                        if (client.IsIgnoredPath(parent))
                        {
                            AdjustIgnore(client, parent);
                        }
                    }

                    // refuse to proceed for administrative directories
                    if (Client.IsSVNAdmDir(FileUtils.GetFileName(correctParentPath)))
                    {
                        return;
                    }

                    // set ignored
                    bool ignored = client.IsIgnoredPath(correctParentPath);

                    // add
                    client.AddNode(correctParentPath, true, true);

                    if (ignored)
                    {
                        AdjustIgnore(client, correctParentPath);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the ignore setting for a path. It does nothing when the path is not ignored. When
        /// the ignore is not explicit, it logs a notice to the output and then still calls Remove.
        /// </summary>
        private void AdjustIgnore(Client client, string path)
        {
            if (!IgnoreManager.IsIgnored(client, path))
                return;

            if (!IgnoreManager.IsIgnoredExplicitly(client, path))
            {
                Context.Logger.LogOutput(FileOpPrompts.NotRemovedFromIgnore(path, Directory.Exists(path)));
            }

            IgnoreManager.Remove(client, path);
        }

        /// <summary>
        /// Enabled only when all of these hold: the base status is Enabled, there is at least one
        /// target, the working copy root is Versioned, and each target's integral status is Ignored
        /// or Unknown. Any other status on any single target disables the command.
        /// </summary>
        public override CommandStatus GetStatus() // throws
        {
            if (base.GetStatus() != CommandStatus.Enabled)
                return CommandStatus.Disabled;

            Target[] targets = targetProvider.GetTargets();

            if (targets.Length == 0)
                return CommandStatus.Disabled;

            switch (Context.Coordinator.WcRootPathState)
            {
                case WcPathState.Unversioned:
                case WcPathState.UpgradeRequired:
                case WcPathState.CleanupRequired:
                    return CommandStatus.Disabled;
                case WcPathState.Versioned:
                        foreach (Target target in targets)
                        {
                            VisualStatus visualStatus = Context.StatusProvider.GetStatus(target.Path).IntegralStatus;
                            switch (visualStatus)
                            {
                                case VisualStatus.Ignored:
                                    continue;
                                case VisualStatus.Unknown:
                                    continue;
                                default:
                                    return CommandStatus.Disabled;
                            }
                        }
                        return CommandStatus.Enabled;
                default:
                    // A WcPathState value not handled above raises an exception rather than
                    // yielding a status.
                    throw new Exception("Unknown wc root path state");
            } 
        }
    }
}

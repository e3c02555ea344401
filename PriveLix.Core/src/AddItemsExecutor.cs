/*
 * Adds paths inside a Subversion working copy through one shared Client, and decides whether the
 * add command should be shown. AddFromSpecifiedPaths skips paths outside the working-copy root
 * with a message and hands every other path to TryAddFromSpecifiedPath. The first false from that
 * helper ends the whole batch. The helper walks the path's unversioned parents, refusing any named
 * as an administrative directory and passing ignored ones to AdjustIgnore, then adds the path
 * itself, forced and recursively. GetCommandStatusForTargets works separately from the adding,
 * from the coordinator's root state and each target's status.
 */
using System.IO;
using ManagedSVN;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class AddItemsExecutor
    {
        /// <summary>
        /// Receives the shown message for paths outside the working copy and the logged output
        /// about ignore entries.
        /// </summary>
        private readonly ILogger logger;


        public AddItemsExecutor(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// The Directory.Exists flag lets the prompt word the skipped path as a folder or a file. A
        /// failed add returns at once, so later paths in the array are never processed.
        /// </summary>
        public void AddFromSpecifiedPaths(string wcroot, string[] paths)
        {
			using (Client client = new Client()) {
				foreach (string path in paths) {
					if (!FileUtils.IsPathDescendant(wcroot, path)) {
						logger.ShowMessage(FileOpPrompts.NotAddedBecauseOutOfWc(path, Directory.Exists(path)));
						continue;
					}

					if (!TryAddFromSpecifiedPath(wcroot, client, path))
						return;
				}
			}
        }

        /// <summary>
        /// The command is enabled only when the root is versioned and every target reports Ignored
        /// or Unknown. An empty array, a root needing upgrade or cleanup, or any other target
        /// status hides it, and an unrecognised root state throws.
        /// </summary>
        public CommandStatus GetCommandStatusForTargets(Target[] targets, ICoordinator coordinator, IStatusProvider statusProvider)
        {
            if (targets.Length == 0)
                return CommandStatus.Invisible;

            switch (coordinator.WcRootPathState)
            {
                case WcPathState.Unversioned:
                case WcPathState.UpgradeRequired:
                case WcPathState.CleanupRequired:
                    return CommandStatus.Invisible;

                case WcPathState.Versioned:
                    foreach (Target target in targets)
                    {
                        var status = statusProvider.GetStatus(target.Path).IntegralStatus;
                        switch (status)
                        {
                            case VisualStatus.Ignored:
                            case VisualStatus.Unknown:
                                continue;
                        }
                        return CommandStatus.Invisible;
                    }
                    return CommandStatus.Enabled;

                default:
                    #region Safeguard
                    throw new System.Exception("Unknown wc root path state");
                    #endregion
            }
        }


        private bool TryAddFromSpecifiedPath(string wcroot, Client client, string pathToAdd)
        {
            string correctedPath = FileNameCaseResolver.CorrectPath(pathToAdd);

            // Null makes this return false, which also stops the caller's loop over the remaining
            // paths.
            string[] parents = FileOpHelper.GetUnversionedParents(client, wcroot, correctedPath);
            if(parents == null)
                return false;
            
            foreach(string path in parents) {
                string fileName = FileUtils.GetFileName(path);

				if (Client.IsSVNAdmDir(fileName))
                    return false;
                
                if (client.IsIgnoredPath(path))
                    AdjustIgnore(client, path);
            }

            if(Client.IsSVNAdmDir(FileUtils.GetFileName(correctedPath)))
                return false;

            // Read before AddNode, so the path's ignore state from before the add decides whether
            // AdjustIgnore runs.
            bool isIgnored = client.IsIgnoredPath(correctedPath);
            client.AddNode(correctedPath, /*isForce*/true, /*isRecursive*/true);
            if(isIgnored)
                AdjustIgnore(client, correctedPath);

            return true;
        }



        private void AdjustIgnore(Client client, string path)
        {
            if(! IgnoreManager.IsIgnored(client, path))
                return;

            // A path that is ignored but not explicitly gets this log line, and Remove is still
            // called on it afterwards.
            if(! IgnoreManager.IsIgnoredExplicitly(client, path))
                logger.LogOutput(FileOpPrompts.NotRemovedFromIgnore(path, Directory.Exists(path)));

            IgnoreManager.Remove(client, path);
        }
    }
}

/*
 * Creates local Subversion repositories with a branches/tags/trunk layout and imports a Visual
 * Studio solution into a repository. DoImport runs in a fixed order: it creates missing repository
 * folders, checks out the target URL into wcroot, adds the solution and project directories with
 * their ignore lists, then adds the solution file, project files and project items. The working
 * copy path wcroot decides what can be added, and any listed file outside it is reported to the
 * logger instead. Both public methods use the single Client passed to the constructor.
 */
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using ManagedSVN;

namespace PriveLix.Core
{
	public class AddSolutionExecutor : IAddSolutionExecutor
	{
		private readonly IIgnoresProvider ignoresProvider;
		private readonly Client client;

		public AddSolutionExecutor(IIgnoresProvider ignoresProvider, Client client)
		{
			this.ignoresProvider = ignoresProvider;
			this.client = client;
		}

		/// <summary>
		/// The directory is made absolute before anything else, so the repository is created there
		/// and repoURL is built from that full path.
		/// </summary>
		private static void CreateEmptyRepo(Client client, string repoDir, out string repoURL)
		{
			repoDir = Path.GetFullPath(repoDir);
			Directory.CreateDirectory(repoDir);
			client.CreateLocalRepository(repoDir);
			repoURL = URL.MakeLocalURL(repoDir);
		}

		/// <summary>
		/// Makes an empty repository, then creates its three top-level folders in one MkDir call
		/// that uses the given message.
		/// </summary>
		public void CreateDefaultRepo(string repoDir, string message, out string repoURL)
		{
			CreateEmptyRepo(client, repoDir, out repoURL);
			/*
				<Root repoDir>
					+ branches
					+ tags
					+ trunk
			 */
			client.MkDir(new string[] {
				URL.Combine(repoURL, "branches"),
				URL.Combine(repoURL, "tags"),
				URL.Combine(repoURL, "trunk")}, message);
		}

		public void DoImport(string wcroot, string url, string message, string solutionFileName,
			ProjectInfo[] projects, string[] unexisting, ILogger logger)
		{
			// The URLs in unexisting are created in the repository before the checkout, so the
			// checkout runs against folders that already exist.
			if (unexisting.Length > 0)
			{
				client.MkDir(unexisting, message);
			}
			string solutionDir = Path.GetDirectoryName(solutionFileName);
            client.Checkout(url, wcroot, false, null);

            // A solution directory outside the working copy is skipped here.
            if (FileUtils.IsPathDescendant(wcroot, solutionDir))
            {
                FileOpHelper.EnsureDirAddedWithIgnores(client, wcroot, solutionDir,
                    ignoresProvider.GetSolutionDirectoryIgnores());
            }

			foreach (ProjectInfo proj in projects)
			{
				// Projects without a project file get no directory or ignores here, but their
				// Files are still collected below.
				if (proj.ProjectFileName == null)
				{
					continue;
				}
				string projectDir = FileUtils.GetProjectDirectory(proj.ProjectFileName);
				string[] ignores = ignoresProvider.GetProjectIgnores(proj.TypeGUID);

                if (FileUtils.IsPathDescendant(wcroot, projectDir))
                {
                    FileOpHelper.EnsureDirAddedWithIgnores(client, wcroot, projectDir, ignores);
                }
			}

            // Used as a set: keys are normalized paths and values stay null, so a path listed
            // twice is added once. StringDictionary lowercases its keys, so paths that differ only
            // in case also collapse.
            StringDictionary filesToAdd = new StringDictionary();
            filesToAdd[FileUtils.NormalizePath(solutionFileName)] = null;
            foreach (ProjectInfo proj in projects)
            {
                if (proj.ProjectFileName != null)
                {
                    filesToAdd[FileUtils.NormalizePath(proj.ProjectFileName)] = null;
                }
                foreach (string file in proj.Files)
                {
                    filesToAdd[FileUtils.NormalizePath(file)] = null;
                }
            }

            // Walks the working copy from its root and adds the entries whose paths appear in
            // filesToAdd.
            FileOpHelper.AddRecursivelyUsingFilter(client, logger, wcroot, wcroot, filesToAdd);
            // Files outside wcroot cannot be part of this working copy, so each one is logged
            // rather than added.
            foreach (DictionaryEntry entry in filesToAdd)
            {
                string svnPath = (string)entry.Key;

                if (!FileUtils.IsPathDescendant(wcroot, svnPath))
                {
                    logger.LogOutput(FileOpPrompts.NotAddedBecauseOutOfWcSimple(svnPath));
                } 
            }
		}
	}
}

/*
 * Resolves the Subversion working-copy root, which is stored as a path relative to the solution
 * directory in a solution globals variable. After files change on disk, it reloads modified
 * documents and closes deleted ones. If any changed file is the solution or an open project, the
 * whole solution is reloaded instead.
 */
using System;
using System.Collections;
using PriveLix.Utils;
using VisualStudioIntegration;

namespace Controller
{
	public class Logic
	{
		private const string WCROOT_GLOBALS_VARIABLE = "PriveLixWorkingCopyRoot";
		private readonly IVisualStudio visualStudio;

		public Logic(IVisualStudio visualStudio)
		{
			this.visualStudio = visualStudio;
		}

		public string GetWCRootDirectory()
		{
			string solutionDirectory = visualStudio.GetSolutionDirectory();
			string wcRootRelativePath = GetWCRootRelativePath();
			// Returns empty only when both parts are empty. For example, solution directory
			// C:\Src\App with relative path ".." gives C:\Src, and an empty relative path gives
			// the solution directory itself.
			if (solutionDirectory.Length  == 0 && wcRootRelativePath.Length == 0)
				return "";
	
			return System.IO.Path.GetFullPath(System.IO.Path.Combine(solutionDirectory, wcRootRelativePath));
		}

		public string GetWCRootRelativePath()
		{
			// A missing variable (null) is treated as an empty relative path.
			string path = visualStudio.GetSolutionGlobalsVariable(WCROOT_GLOBALS_VARIABLE);
			if (path != null)
				return path;
			else
				return "";
		}

		public void SetWCRootRelativePath(string wcRootRelativePath)
		{
			visualStudio.SetSolutionGlobalsVariable(WCROOT_GLOBALS_VARIABLE, wcRootRelativePath);
		}

		public void ReloadFiles(IDictionary changedFiles, out bool solutionWasClosed)
		{
			solutionWasClosed = false;

			// Names are upper-cased on both sides so the solution and project matches ignore case.
			string solutionFileName = visualStudio.GetSolutionFileName().ToUpper();

			Hashtable openedProjectFileNames = new Hashtable();
			foreach (string projectFileName in visualStudio.GetOpenProjectsFileNames())
				openedProjectFileNames[projectFileName.ToUpper()] = null;

			ArrayList deletedFileNames = new ArrayList();
			ArrayList modifiedFileNames = new ArrayList();

			foreach (DictionaryEntry entry in changedFiles)
			{
				string fileName = (string)entry.Key;
				FileUtils.FileChangeType changeType = (FileUtils.FileChangeType)entry.Value;
				// The first changed file that is the solution or an open project reloads the
				// solution and returns at once, skipping the document reloads and closes below.
				// solutionWasClosed is set when ReloadSolution returns false.
				if (fileName.ToUpper() == solutionFileName || openedProjectFileNames.ContainsKey(fileName.ToUpper()))
				{
					solutionWasClosed = !visualStudio.ReloadSolution();
					return;
				}

				// Any change type other than Modification is treated as a deletion, and its
				// document is closed.
				if (changeType == FileUtils.FileChangeType.Modification)
					modifiedFileNames.Add(fileName);
				else
					deletedFileNames.Add(fileName);
			}

			visualStudio.ReloadDocuments((string[])modifiedFileNames.ToArray(typeof(string)));
			visualStudio.CloseDocuments((string[])deletedFileNames.ToArray(typeof(string)));
		}
	}
}

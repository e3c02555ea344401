/*
 * Checks whether a solution can be added under a chosen working copy root and a chosen new or
 * existing repository location. Problems are reported through the wizard or through the
 * ShowErrorMessageBox and ShowWarningMessageBox events. The nested SolutionStructure builds
 * case-insensitive tables of solution items and per-directory project ignores once. The recursive
 * directory walk then asks the Client whether a path is ignored and asks the structure whether a
 * path is included. Verifying an existing repository canonicalizes the URL, then climbs through
 * parent URLs until it finds an existing folder, collecting the missing levels. A warning that is
 * declined makes verification return false.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ManagedSVN;

using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
  public class AddSolutionVerificator
  {
    /// <summary>
    /// Used to test ignore patterns and versioned paths and to probe repository URLs.
    /// </summary>
    private readonly Client client;

    public AddSolutionVerificator(Client client)
    {
      this.client = client;
    }

    /// <summary>
    /// Returns true at the first project whose Available is false; an empty array gives false.
    /// </summary>
    private static bool CheckForUnavailableProjects(ProjectInfo[] projects)
    {
      foreach (ProjectInfo projectInfo in projects)
      {
        if (!projectInfo.Available)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Lists, in input order, the solution file, project files and project items lying outside
    /// wcRoot; names failing IsCorrectFullPath are skipped rather than reported, and a path
    /// repeated across projects is listed once per occurrence.
    /// </summary>
    public static string[] GetItemsOutsideWcRoot(string wcRoot, string solutionFileName, params ProjectInfo[] projects)
    {
      List<string> result = new List<string>();

      if (FileUtils.IsCorrectFullPath(solutionFileName))
      {
        if (!FileUtils.IsPathDescendant(wcRoot, solutionFileName))
        {
          result.Add(solutionFileName);
        }
      }

      foreach (ProjectInfo project in projects)
      {
        if (FileUtils.IsCorrectFullPath(project.ProjectFileName))
        {
          if (!FileUtils.IsPathDescendant(wcRoot, project.ProjectFileName))
          {
            result.Add(project.ProjectFileName);
          }
        }


        foreach (string fileName in project.Files)
        {
          if (FileUtils.IsCorrectFullPath(fileName))
          {
            if (!FileUtils.IsPathDescendant(wcRoot, fileName))
            {
              result.Add(fileName);
            }
          }
        }
      }
      return result.ToArray();
    }

    /// <summary>
    /// The SolutionStructure is built once so its lookup tables serve the whole recursive walk;
    /// true means some non-ignored file under wcRoot is not part of the solution.
    /// </summary>
    public bool CheckForItemsNotIncludedIntoSolution(string wcRoot, IIgnoresProvider ignoresProvider, string solutionFileName, params ProjectInfo[] projects)
    {
      SolutionStructure solution = new SolutionStructure(solutionFileName, projects, ignoresProvider);
      return CheckForItemsNotIncludedIntoSolutionImpl(wcRoot, solution);
    }

    /// <summary>
    /// Ignores are recomputed per directory because solution-directory and project ignores are
    /// added only when rootPath is exactly that directory. Ignored directories are never entered,
    /// and the walk stops at the first file that is not included.
    /// </summary>
    private bool CheckForItemsNotIncludedIntoSolutionImpl(string rootPath, SolutionStructure solution)
    {
      string[] ignores = solution.GetIgnores(rootPath);

      DirectoryInfo rootDirectory = new DirectoryInfo(rootPath);
      // Files are checked before subdirectories, so a stray file here ends the search without
      // descending.
      foreach (FileInfo file in rootDirectory.GetFiles())
      {
        if (!client.IsIgnoredPath(file.FullName, ignores))
        {
          if (!solution.IsIncluded(file.FullName))
          {
            return true;
          }
        }
      }

      foreach (DirectoryInfo directory in rootDirectory.GetDirectories())
      {
        if (!client.IsIgnoredPath(directory.FullName, ignores))
        {
          if (CheckForItemsNotIncludedIntoSolutionImpl(directory.FullName, solution))
          {
            return true;
          }
        }
      }

      return false;
    }

    public class SolutionStructure
    {
      public readonly string SolutionFileName;
      public readonly ProjectInfo[] Projects;
      public readonly string SolutionDir;

      private readonly IIgnoresProvider ignoresProvider;
      /// <summary>
      /// Keys are full project-directory paths; values are the string arrays returned by
      /// GetProjectIgnores.
      /// </summary>
      private readonly CaseInsensitiveHashtable projectIgnores;
      /// <summary>
      /// Used as a set: keys are full paths of the solution file, project files and project items,
      /// and every value is null.
      /// </summary>
      private readonly CaseInsensitiveHashtable solutionItems;

      public SolutionStructure(string solutionFileName, ProjectInfo[] projects, IIgnoresProvider ignoresProvider)
      {
        this.SolutionFileName = solutionFileName;
        this.Projects = projects;
        this.SolutionDir = FileUtils.GetParentName(solutionFileName);

        this.ignoresProvider = ignoresProvider;
        // These tables read Projects and ignoresProvider, so they must be built after those fields
        // are assigned.
        this.solutionItems = MakeSolutionItemsHash();
        this.projectIgnores = MakeProjectIgnoresTable();
      }

      private CaseInsensitiveHashtable MakeProjectIgnoresTable()
      {
        CaseInsensitiveHashtable projectIgnores = new CaseInsensitiveHashtable();
        foreach (ProjectInfo projectInfo in Projects)
        {
          // A project without a project file adds no ignores here and no project-file entry to the
          // item table.
          if (projectInfo.ProjectFileName != null)
          {
            string projectDirectory = FileUtils.GetProjectDirectory(projectInfo.ProjectFileName);
            // The indexer overwrites, so when two projects share a directory only the later
            // project's ignores are kept.
            projectIgnores[Path.GetFullPath(projectDirectory)] = ignoresProvider.GetProjectIgnores(projectInfo.TypeGUID);
          }
        }
        return projectIgnores;
      }

      private CaseInsensitiveHashtable MakeSolutionItemsHash()
      {
        CaseInsensitiveHashtable solutionItems = new CaseInsensitiveHashtable();

        // Add is safe here because the table is still empty; later entries use the indexer so a
        // path repeated across projects does not throw.
        solutionItems.Add(Path.GetFullPath(SolutionFileName), null);
        foreach (ProjectInfo projectInfo in Projects)
        {
          if (projectInfo.ProjectFileName != null)
          {
            solutionItems[Path.GetFullPath(projectInfo.ProjectFileName)] = null;
          }

          foreach (string item in projectInfo.Files)
          {
            solutionItems[Path.GetFullPath(item)] = null;
          }
        }

        return solutionItems;
      }

      /// <summary>
      /// Always starts with the global ignores. For a directory that is both the solution directory
      /// and a project directory, the result is the global ignores followed by the
      /// solution-directory ignores and then that project's ignores.
      /// </summary>
      public string[] GetIgnores(string path)
      {
        List<string> result = new List<string>(ignoresProvider.GetGlobalIgnores());

        if (FileUtils.ArePathsEqual(SolutionDir, path))
        {
          result.AddRange(ignoresProvider.GetSolutionDirectoryIgnores());
        }

        // GetFullPath normalizes the lookup key the same way the table keys were built.
        if (projectIgnores.ContainsKey(Path.GetFullPath(path)))
        {
          result.AddRange((string[]) projectIgnores[Path.GetFullPath(path)]);
        }

        return result.ToArray();
      }

      public bool IsIncluded(string path)
      {
        return solutionItems.ContainsKey(Path.GetFullPath(path));
      }
    }

    /// <summary>
    /// Depth-first search. When root directly holds an admin directory, root is recorded and its
    /// subtree is not searched. Otherwise every subdirectory is searched without stopping early, so
    /// folders collects the topmost versioned folders in each branch. A missing root gives false.
    /// </summary>
    public static bool CheckForSvnFoldersDown(string root, List<string> folders)
    {
      if (!Directory.Exists(root))
      {
        return false;
      }

      DirectoryInfo rootDir = new DirectoryInfo(root);
      foreach (DirectoryInfo dir in rootDir.GetDirectories())
      {
        if (Client.IsSVNAdmDir(dir.Name))
        {
          folders.Add(root);
          return true;
        }
      }

      bool result = false;
      foreach (DirectoryInfo dir in rootDir.GetDirectories())
      {
        if (CheckForSvnFoldersDown(dir.FullName, folders))
        {
          result = true;
        }
      }
      return result;
    }

    public static bool CheckForSvnParentEnabled = true;

    /// <summary>
    /// svnFolder stays null if root does not exist. If root is itself versioned, root is returned.
    /// Otherwise the search for a versioned parent is left to FileOpHelper.HasSVNParent.
    /// </summary>
    public bool CheckForSvnFoldersUp(string root, out string svnFolder)
    {
      svnFolder = null;

      if (!Directory.Exists(root))
      {
        return false;
      }

      if (client.IsVersionedPath(root))
      {
        svnFolder = root;
        return true;
      }

      return FileOpHelper.HasSVNParent(client, root, out svnFolder);
    }

    /// <summary>
    /// An empty root is an error, while admin folders below the root and unavailable projects are
    /// warnings the user may accept. Any exception, including one from GetSolutionProjects or the
    /// directory walk, is reported through the ShowErrorMessageBox event rather than through the
    /// wizard.
    /// </summary>
    public bool VerifyWorkingCopyRoot(IAddSolutionWizard wizard, IVisualStudio visualStudio)
    {
      try
      {
        string wcRoot = wizard.WcRoot.Trim();
        ProjectInfo[] projects = visualStudio.GetSolutionProjects();

        if (wcRoot.Length == 0)
        {
          string message = AddSolutionPrompts.WorkingCopyRootIsNotSpecified();
          wizard.ShowErrorMessageBox(message);
          return false;
        }

        List<string> svnFolders = new List<string>();
        if (CheckForSvnFoldersDown(wcRoot, svnFolders))
        {
          string message = AddSolutionPrompts.SvnFoldersUnderWorkingCopyRoot(svnFolders.ToArray());
          if (!wizard.ShowWarningMessageBox(message))
          {
            return false;
          }
        }

        if (CheckForUnavailableProjects(projects))
        {
          string message = AddSolutionPrompts.ThereAreUnavailableProjects();
          if (!wizard.ShowWarningMessageBox(message))
          {
            return false;
          }
        }
      }
      catch (Exception exception)
      {
        string message = AddSolutionPrompts.InvalidWorkingCopyRoot(ExceptionMessageRetriever.GetMessage(exception));
        this.FireShowErrorMessageBox(message);
        return false;
      }

      return true;
    }

    public event ShowErrorMessageBoxHandler ShowErrorMessageBox;
    public event ShowWarningMessageBoxHandler ShowWarningMessageBox;

    /// <summary>
    /// Accepts a full path naming either no existing directory or an empty existing one; blank
    /// input, a path that is not a full path, and a non-empty existing directory are all rejected.
    /// </summary>
    public bool VerifyNewRepository(string repoPath)
    {
      try
      {
        string repositoryPath = repoPath.Trim();
        if (repositoryPath.Length == 0)
        {
          string message = AddSolutionPrompts.NewRepoLocationIsNotSpecified();
          this.FireShowErrorMessageBox(message);
          return false;
        }

        if (!FileUtils.IsCorrectFullPath(repositoryPath))
        {
          this.FireShowErrorMessageBox(AddSolutionPrompts.InvalidNewRepositoryPath());
          return false;
        }

        if (Directory.Exists(repositoryPath) && !FileUtils.IsDirectoryEmpty(repositoryPath))
        {
          string message = AddSolutionPrompts.NewRepoLocationIsNotEmpty();
          this.FireShowErrorMessageBox(message);
          return false;
        }
      }
      catch (Exception exception)
      {
        this.FireShowErrorMessageBox(AddSolutionPrompts.InvalidNewRepositoryPath(ExceptionMessageRetriever.GetMessage(exception)));
        return false;
      }

      return true;
    }

    /// <summary>
    /// Example: for a target .../a/b/c where c and b do not exist and a is an empty folder, c and
    /// then b are collected; the list is reversed to b, c and the result is NotFound. An existing
    /// target returns its own status with nothing collected. Reaching the top without finding any
    /// folder returns NotFound and leaves unexisting empty.
    /// </summary>
    private ManagedSVN.Client.PathStatus GetRepositoryPathStatus(string targetUrl, out string[] unexisting)
    {
      unexisting = new string[0];
      List<string> unexistingPaths = new List<string>();

      string currentUrl = targetUrl;
      Client.PathStatus targetStatus;
      while (true)
      {
        targetStatus = client.CheckRepoPath(currentUrl);
        switch (targetStatus)
        {
          case Client.PathStatus.File:
            return targetStatus;
          case Client.PathStatus.EmptyFolder:
          case Client.PathStatus.FilledFolder:
            if (unexistingPaths.Count == 0)
            {
              return targetStatus;
            }
            // Reversing puts the missing URLs in parent-to-child order.
            unexistingPaths.Reverse();
            unexisting = unexistingPaths.ToArray();
            return Client.PathStatus.NotFound;
          case Client.PathStatus.NotFound:
            unexistingPaths.Add(currentUrl);
            currentUrl = URL.GetParentName(currentUrl);
            if (currentUrl == null)
            {
              return targetStatus;
            }
            break;
        }
      }
    }

    /// <summary>
    /// True means the target is usable: an empty folder, an accepted filled folder, or a path not
    /// found, in which case unexisting lists the missing levels from parent to child.
    /// </summary>
    public bool VerifyExistingRepository(string url, out string[] unexisting)
    {
      unexisting = new string[0];

      string targetUrl;
      try
      {
        targetUrl = URL.MakeCanonicalUrl(url);
      }
      catch (Exception exception)
      {
        this.FireShowErrorMessageBox(ExceptionMessageRetriever.GetMessage(exception));
        return false;
      }

      try
      {
        Client.PathStatus targetStatus = GetRepositoryPathStatus(targetUrl, out unexisting);
        switch (targetStatus)
        {
          case Client.PathStatus.FilledFolder:
            string message = AddSolutionPrompts.RepositoryFolderIsNotEmpty();
            // With no warning subscriber, FireShowWarningMessageBox returns false, so a filled
            // folder is rejected.
            if (!FireShowWarningMessageBox(message))
            {
              return false;
            }
            break;
          case Client.PathStatus.File:
            message = AddSolutionPrompts.TargetPathIsFile();
            this.FireShowErrorMessageBox(message);
            return false;
        }
      }
      catch (Exception exception)
      {
        string message = AddSolutionPrompts.RepositoryIsNotAvailable(ExceptionMessageRetriever.GetMessage(exception));
        this.FireShowErrorMessageBox(message);
        return false;
      }

      return true;
    }

    private void FireShowErrorMessageBox(string message)
    {
      if (ShowErrorMessageBox != null)
      {
        ShowErrorMessageBox(message);
      }
    }

    /// <summary>
    /// A warning with no subscriber counts as declined.
    /// </summary>
    private bool FireShowWarningMessageBox(string message)
    {
      if (ShowWarningMessageBox != null)
      {
        return ShowWarningMessageBox(message);
      }

      return false;
    }
  }
}

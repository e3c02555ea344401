using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.VSIP;
using PriveLix.Utils;

namespace PriveLix.VS {
  public class UnloadedProjectsTracker {
    /// <summary>
    /// Solution interface.
    /// </summary>
    private readonly IVsSolution solution;

    /// <summary>
    /// GUIDs of the unloaded projects.
    /// </summary>
    private readonly IList<Guid> unloadedProjectGuids;

    public UnloadedProjectsTracker(IVsSolution solution) {
      this.solution = solution;
      this.unloadedProjectGuids = new List<Guid>();
    }

    public bool IsProjectUnloaded(IVsHierarchy projectHierarchy) {
      Guid projectGuid = GetGuidOfProject(projectHierarchy);
      return this.unloadedProjectGuids.Contains(projectGuid);
    }

    #region Event handlers

    #region IVsSolutionEvents and IVsSolutionEvents2

    /// <summary>
    /// Called after a project has been successfully opened. This is called when a project is first opened or when 
    /// the user tries to use an unloaded project.
    /// </summary>
    /// <param name="projectHierarchy">Reference to the project's IVsHierarchy interface.</param>
    /// <param name="fAdded">Flag indicating whether the project was added or simply opened.
    /// 
    /// The flag parameter has the following values:
    /// 1 - The project is being added to the solution.
    /// 0 - Some other action is occurring, such as opening a project, or using an unloaded project.
    /// </param>
    public void HandleAfterOpenProject(IVsHierarchy projectHierarchy, int fAdded) {
      try {
        if (fAdded == 0)
          return;

        Guid projectGuid = GetGuidOfProject(projectHierarchy);
        if (this.unloadedProjectGuids.Contains(projectGuid))
          this.unloadedProjectGuids.Remove(projectGuid);
      }
      catch (Exception e) {
        Log.ReportException(e);
      }
    }

    /// <summary>
    /// Called before a project moves from open to closed state. This is called when a project is closed or unloaded.
    /// </summary>
    /// <param name="projectHierarchy">Reference to the project's IVsHierarchy interface.</param>
    /// <param name="fRemoved">Flag indicating whether the project is actually removed or is simply unloaded or closing.
    /// 
    /// The flag parameter has the following values:
    /// 1 - The project is being removed from the solution.
    /// 0 - Some other action is occurring, such as when the project is expected to become available again at some point, 
    /// such as unloading the project or closing the solution.
    /// </param>
    public void HandleBeforeCloseProject(IVsHierarchy projectHierarchy, int fRemoved) {
      try {
        if (fRemoved == 0)
          return;

        var projectGuid = GetGuidOfProject(projectHierarchy);
        if (!VsHierachyHelpers.IsProjectAvailable(projectHierarchy)) {
          if (!this.unloadedProjectGuids.Contains(projectGuid))
            throw new InvalidOperationException("Unavailable project hierarchy was not marked as unloaded.");
          this.unloadedProjectGuids.Remove(projectGuid);
        }
      }
      catch (Exception e) {
        Log.ReportException(e);
      }
    }

    #endregion

    #region IVsSolutionLoadEvents

    /// <summary>
    /// Notifies the client that a project has been loaded.
    /// </summary>
    /// <param name="projectHierarchy">Reference to the project's IVsHierarchy interface</param>
    public void HandleAfterLoadProject(IVsHierarchy projectHierarchy) {
    }

    /// <summary>
    /// Notifies the client of an impending project unload.
    /// </summary>
    /// <param name="projectHierarchy">Reference to the project's IVsHierarchy interface</param>
    public void HandleBeforeUnloadProject(IVsHierarchy projectHierarchy) {
      try {
        Guid projectGuid = GetGuidOfProject(projectHierarchy);
        if (this.unloadedProjectGuids.Contains(projectGuid))
          throw new InvalidOperationException("Project hierarchy is already marked as unloaded.");
        this.unloadedProjectGuids.Add(projectGuid);
      }
      catch (Exception e) {
        Log.ReportException(e);
      }
    }

    #endregion

    #region IVsSolutionLoadEvents2

    /// <summary>
    /// Notifies the client when a solution has been opened.
    /// </summary>
    /// <remarks>
    /// This event is also called when opening a solution when all the projects are deferred.
    /// </remarks>
    public void HandleAfterOpenSolution() {
      try {
        this.unloadedProjectGuids.Clear();

        foreach (IVsHierarchy projectHierarchy in new ProjectsEnumerator(this.solution, __VSENUMPROJFLAGS.EPF_UNLOADEDINSOLUTION)) {
          Guid projectGuid = GetGuidOfProject(projectHierarchy);
          this.unloadedProjectGuids.Add(projectGuid);
        }
      }
      catch (Exception e) {
        Log.ReportException(e);
      }
    }

    /// <summary>
    /// Notifies the client that a solution has been closed.
    /// </summary>
    public void HandleAfterCloseSolution() {
      try {
        this.unloadedProjectGuids.Clear();
      }
      catch (Exception e) {
        Log.ReportException(e);
      }
    }

    #endregion

    private Guid GetGuidOfProject(IVsHierarchy projectHierarchy) {
      Guid projectGuid;
      int ret = this.solution.GetGuidOfProject(projectHierarchy, out projectGuid);
      NativeMethods.ThrowOnFailure(ret);

      return projectGuid;
    }

    #endregion
  }
}

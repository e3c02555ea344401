/*
 * Answers whether a solution or an open-folder workspace is loaded, and where, by querying
 * IVsSolution afresh on every public call. Each getter runs RefreshState, which rewrites all four
 * cached fields together, and then returns one of them. The SolutionExists UI context cookie is
 * fetched once in the constructor and reused to tell a real solution from a bare folder.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace PriveLix.VS
{
    /// <summary>
    /// Represents the solution state
    /// </summary>
    public class VsSolutionAdapter
    {
        /// <summary>
        /// Solution property id for open-folder mode, read with GetProperty just like the
        /// enum-defined ids.
        /// </summary>
        private const int VSPROPID_IsInOpenFolderMode = -8044;

        private readonly IVsSolution solution;
        private readonly VsMonitorSelection vsMonitorSelection;

        private readonly uint solutionExistsUIContextCookie;

        private bool isSolutionOpen;
        private bool isWorkspaceOpen;
        private string solutionFileName;
        private string workspaceFolder;

        public VsSolutionAdapter(IVsSolution solution, IVsMonitorSelection monitorSelection)
        {
            this.solution = solution;
            this.vsMonitorSelection = new VsMonitorSelection(monitorSelection);

            // The cookie is resolved once here and reused on every refresh.
            solutionExistsUIContextCookie = vsMonitorSelection.GetCmdUIContextCookie(VSConstants.UICONTEXT_SolutionExists);
        }

        /// <summary>
        /// Updates the object state and returns whether the solution is open
        /// </summary>
        public bool IsSolutionOpen()
        {
            RefreshState();
            return isSolutionOpen;
        }

        /// <summary>
        /// Updates the object state and returns whether the workspace is open.
        /// </summary>
        public bool IsWorkspaceOpen()
        {
            RefreshState();
            return isWorkspaceOpen;
        }

        /// <summary>
        /// Updates the object state and returns the solution file name,
        /// or null if the solution is not open.
        /// </summary>
        public string GetSolutionFileName()
        {
            RefreshState();
            return solutionFileName;
        }

        /// <summary>
        /// Updates the object state and returns the path of the workspace
        /// </summary>
        public string GetWorkspaceFolder()
        {
            RefreshState();
            return workspaceFolder;
        }

        /// <summary>
        /// There are three outcomes. Nothing open clears everything. A normal solution sets only
        /// the solution fields. Open-folder mode always sets the workspace fields, and also marks
        /// the solution open when the SolutionExists context is active.
        /// </summary>
        private void RefreshState()
        {
            if (GetProperty<bool>((int)__VSPROPID.VSPROPID_IsSolutionOpen))
            {
                if (GetProperty<bool>(VSPROPID_IsInOpenFolderMode))
                {
                    if (vsMonitorSelection.IsCmdUIContextActive(solutionExistsUIContextCookie))
                    {
                        isSolutionOpen = true;
                        isWorkspaceOpen = true;
                        solutionFileName = GetProperty<string>((int)__VSPROPID.VSPROPID_SolutionFileName);
                        workspaceFolder = GetSolutionInfoFileName();
                    }
                    else
                    {
                        isSolutionOpen = false;
                        isWorkspaceOpen = true;
                        solutionFileName = null;
                        workspaceFolder = GetSolutionInfoFileName();
                    }
                }
                else
                {
                    // The value stored here is the directory returned by GetSolutionInfo, not a
                    // file path, and the solution counts as open only when that directory is
                    // non-null.
                    solutionFileName = GetSolutionInfoFileName();
                    isSolutionOpen = solutionFileName != null;
                    isWorkspaceOpen = false;
                    workspaceFolder = null;
                }
            }
            else
            {
                isSolutionOpen = false;
                isWorkspaceOpen = false;
                solutionFileName = null;
                workspaceFolder = null;
            }
        }

        private string GetSolutionInfoFileName()
        {
            string bstrOpenFolder;
            string bstrSolutionDirectory;
            string bstrSolutionFile;

            var lastError = solution.GetSolutionInfo(out bstrOpenFolder, out bstrSolutionDirectory, out bstrSolutionFile);
            ErrorHandler.ThrowOnFailure(lastError);
            // Only the solution directory is returned; the open-folder and solution-file outputs
            // are discarded.
            return bstrSolutionDirectory;
        }

        private T GetProperty<T>(int propid)
        {
            var lastError = solution.GetProperty(propid, out object value);
            ErrorHandler.ThrowOnFailure(lastError);
            // A failing HRESULT throws. Unboxing also throws if the property holds a different
            // type or null, for example a missing bool.
            return (T)value;
        }
    }
}

/*
 * Contract for creating a default repository and returning its URL, and for importing a solution's
 * projects.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public interface IAddSolutionExecutor
    {
        void CreateDefaultRepo(string repoDir, string message, out string repoURL);
        void DoImport(string wcroot, string url, string message, string solutionFileName, ProjectInfo[] projects, string[] unexisting, ILogger logger);
    }
}

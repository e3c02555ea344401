/*
 * Returns the workspace explorer nodes that are currently selected.
 */
namespace PriveLix.VS.Interface
{
    public interface IWorkspaceExplorer
    {
        WorkspaceExplorerNode[] GetSelectedNodes();
    }
}

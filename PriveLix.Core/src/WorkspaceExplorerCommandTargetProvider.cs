/*
 * Turns the current workspace explorer selection into command targets in selection order.
 * Directories become folder targets and every other node becomes a file target. An empty selection
 * yields an empty array.
 */
using System.Collections.Generic;
using PriveLix.VS.Interface;

namespace PriveLix.Core;

public class WorkspaceExplorerCommandTargetProvider : ICommandTargetProvider
{
    private readonly IWorkspaceExplorer workspaceExplorer;

    public WorkspaceExplorerCommandTargetProvider(IWorkspaceExplorer workspaceExplorer)
    {
        this.workspaceExplorer = workspaceExplorer;
    }

    public Target[] GetTargets()
    {
        var result = new List<Target>();

        var selectedNodes = workspaceExplorer.GetSelectedNodes();
        foreach (var selectedNode in selectedNodes)
        {
            var kind = selectedNode.IsDir ? TargetKind.Folder : TargetKind.File;
            // These targets pass false as the third argument, where the root providers pass true.
            result.Add(new Target(selectedNode.FullPath, kind, false));
        }

        return result.ToArray();
    }
}

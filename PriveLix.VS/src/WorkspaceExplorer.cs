/*
 * Connects workspace explorer node commands to the same VisualStudio facade the package uses for
 * its command set. QueryStatus and Exec store the current node selection in a field for the
 * duration of the call and clear it in a finally block. As a result, GetSelectedNodes sees the
 * nodes when reached during one of those calls, and returns an empty array outside them.
 * QueryStatus translates the facade's command state into OLE flags and an optional custom title.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using PriveLix.VS.Interface;
using WorkspaceVisualNodeBase = Microsoft.VisualStudio.Workspace.VSIntegration.UI.WorkspaceVisualNodeBase;
using IFileNode = Microsoft.VisualStudio.Workspace.VSIntegration.UI.IFileNode;
using IFolderNode = Microsoft.VisualStudio.Workspace.VSIntegration.UI.IFolderNode;

namespace PriveLix.VS
{
    public class WorkspaceExplorer : SWorkspaceExplorerService, IWorkspaceExplorer
    {
        private readonly VisualStudio visualStudio;

        /// <summary>
        /// Non-null only between the start and end of a QueryStatus or Exec call.
        /// </summary>
        private List<WorkspaceVisualNodeBase> selectedNodes;

        internal WorkspaceExplorer(VisualStudio visualStudio)
        {
            this.visualStudio = visualStudio;
        }

        public bool QueryStatus(List<WorkspaceVisualNodeBase> selection, Guid pguidCmdGroup, uint nCmdID, ref uint cmdf, ref string customTitle)
        {
            this.selectedNodes = selection;

            try
            {
                if (pguidCmdGroup == Guids.CommandSet_guid)
                {
                    var commandState = visualStudio.QueryStatus((int)nCmdID);
                    if (commandState.status == CommandStatus.UnSupported)
                    {
                        cmdf = 0;
                        customTitle = null;
                        return false;
                    }

                    // Every known command is marked supported first, then one state flag is added.
                    // For example, Disabled with isLatched gives SUPPORTED, DEFHIDEONCTXTMENU and
                    // LATCHED, so a disabled command is hidden on context menus.
                    cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED);

                    switch (commandState.status)
                    {
                        case CommandStatus.Enabled:
                            cmdf |= (uint)(OLECMDF.OLECMDF_ENABLED);
                            break;
                        case CommandStatus.Invisible:
                            cmdf |= (uint)(OLECMDF.OLECMDF_INVISIBLE);
                            break;
                        case CommandStatus.Disabled:
                            cmdf |= (uint)(OLECMDF.OLECMDF_DEFHIDEONCTXTMENU);
                            break;
                    }

                    if (commandState.isLatched)
                        cmdf |= (uint)(OLECMDF.OLECMDF_LATCHED);

                    // Invisible commands and empty texts get a null title; otherwise the facade's
                    // text becomes the title.
                    if (commandState.status == CommandStatus.Invisible)
                    {
                        customTitle = null;
                    }
                    else
                    {
                        var commandText = visualStudio.QueryCommandText((int)nCmdID);
                        if (string.IsNullOrEmpty(commandText))
                            customTitle = null;
                        else
                            customTitle = commandText;
                    }
                    return true;
                }
                else
                {
                    cmdf = 0;
                    customTitle = null;
                    return false;
                }
            }
            finally
            {
                selectedNodes = null;
            }
        }

        public int Exec(List<WorkspaceVisualNodeBase> selection, Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            this.selectedNodes = selection;

            try
            {
                if (pguidCmdGroup == Guids.CommandSet_guid)
                {
                    visualStudio.Exec((int)nCmdID, pvaIn, pvaOut);
                    return VSConstants.S_OK;
                }
                else
                {
                    // Commands outside the package set return OLECMDERR_E_NOTSUPPORTED here,
                    // unlike the package's Exec, which reports an unknown group.
                    return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
                }
            }
            finally
            {
                selectedNodes = null;
            }
        }

        public WorkspaceExplorerNode[] GetSelectedNodes()
        {
            // Outside QueryStatus and Exec there is no selection, so the result is an empty array
            // rather than null.
            if (selectedNodes == null)
                return new WorkspaceExplorerNode[0];

            var result = new List<WorkspaceExplorerNode>();

            // File nodes are passed with false and folder nodes with true. Any other node kind is
            // skipped, so the result can be shorter than the selection.
            foreach (var node in selectedNodes)
            {
                if (node is IFileNode)
                {
                    var fileNode = (IFileNode)node;
                    result.Add(new WorkspaceExplorerNode(fileNode.FullPath, false));
                }
                else if (node is IFolderNode)
                {
                    var folderNode = (IFolderNode)node;
                    result.Add(new WorkspaceExplorerNode(folderNode.FullPath, true));
                }
            }

            return result.ToArray();
        }
    }
}

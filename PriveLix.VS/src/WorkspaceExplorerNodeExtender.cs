/*
 * A MEF-exported extender for Workspace Explorer nodes that adds no child nodes and supplies one
 * shared command handler for every node. The handler is built lazily on first request, so the
 * WorkspaceExplorer service is looked up only when a command is first queried. It forwards status
 * queries and execution, along with the whole selection, to that WorkspaceExplorer instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Workspace.VSIntegration.UI;

namespace PriveLix.VS
{
    [Export(typeof(INodeExtender))]
    public class WorkspaceExplorerNodeExtender : INodeExtender
    {
        private readonly IServiceProvider serviceProvider;
        private readonly Lazy<IWorkspaceCommandHandler> commandHandler;

        [ImportingConstructor]
        public WorkspaceExplorerNodeExtender([Import(typeof(SVsServiceProvider))] IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            // Lazy built from a factory defaults to thread-safe single execution, so concurrent
            // first requests still create only one handler.
            commandHandler = new Lazy<IWorkspaceCommandHandler>(CreateCommandHandler);
        }

        private IWorkspaceCommandHandler CreateCommandHandler()
        {
            var workspaceExplorer = serviceProvider.GetService<SWorkspaceExplorerService, WorkspaceExplorer>();

            return new CommandHandler(workspaceExplorer);
        }

        public IChildrenSource ProvideChildren(WorkspaceVisualNodeBase parentNode)
        {
            // Null means this extender contributes no children to any node.
            return null;
        }

        public IWorkspaceCommandHandler ProvideCommandHandler(WorkspaceVisualNodeBase parentNode)
        {
            // The same handler instance is returned regardless of the parent node.
            return commandHandler.Value;
        }

        private class CommandHandler : IWorkspaceCommandHandler
        {
            private readonly WorkspaceExplorer workspaceExplorer;

            public CommandHandler(WorkspaceExplorer workspaceExplorer)
            {
                this.workspaceExplorer = workspaceExplorer;
            }

            public int Priority => 100;

            /// <summary>
            /// False keeps the handler active when several nodes are selected; the full selection
            /// list is forwarded.
            /// </summary>
            public bool IgnoreOnMultiselect => false;

            public bool QueryStatus(List<WorkspaceVisualNodeBase> selection, Guid pguidCmdGroup, uint nCmdID, ref uint cmdf, ref string customTitle)
            {
                return this.workspaceExplorer.QueryStatus(selection, pguidCmdGroup, nCmdID, ref cmdf, ref customTitle);
            }

            public int Exec(List<WorkspaceVisualNodeBase> selection, Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
            {
                return this.workspaceExplorer.Exec(selection, pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
            }
        }
    }
}

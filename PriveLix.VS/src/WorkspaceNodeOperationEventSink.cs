/*
 * Bridges workspace UI-node events to the VisualStudio object. If the workspace offers a
 * node-operation service, handlers for node creation, move and deletion are attached. Each handler
 * passes the affected nodes on and returns that call's task. If the service is absent, nothing is
 * attached and Dispose does nothing.
 */
using System;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Workspace;



namespace PriveLix.VS
{
	sealed class WorkspaceNodeOperationEventSink : IDisposable
	{
		private IUINodeOperationEventService uINodeOperationEventService;
		private readonly VisualStudio visualStudio;

		public WorkspaceNodeOperationEventSink(IWorkspace workspace, VisualStudio visualStudio)
		{
			// A null result is handled below by skipping all subscriptions.
			this.uINodeOperationEventService = workspace.GetService<IUINodeOperationEventService>(false);
			this.visualStudio = visualStudio;

			if (this.uINodeOperationEventService != null)
			{
				this.uINodeOperationEventService.UINodesCreated += this.OnUINodesCreated;
				this.uINodeOperationEventService.UINodesMoved += this.OnUINodesMoved;
				this.uINodeOperationEventService.UINodesDeleted += this.OnUINodesDeleted;
			}
		}

		/// <summary>
		/// Returning the task lets the event source observe completion of the forwarded call.
		/// </summary>
		private Task OnUINodesCreated(object sender, UINodesCreatedEventArgs args)
		{
			return this.visualStudio.OnWorkspaceUINodesCreated(args.CreatedUINodes);
		}

		private Task OnUINodesMoved(object sender, UINodesMovedEventArgs args)
		{
			return this.visualStudio.OnWorkspaceUINodesMoved(args.MovedUINodes);
		}

		private Task OnUINodesDeleted(object sender, UINodesDeletedEventArgs args)
		{
			return this.visualStudio.OnWorkspaceUINodesDeleted(args.DeletedUINodes);
		}

		public void Dispose()
		{
			if (this.uINodeOperationEventService != null)
			{
				this.uINodeOperationEventService.UINodesCreated -= this.OnUINodesCreated;
				this.uINodeOperationEventService.UINodesMoved -= this.OnUINodesMoved;
				this.uINodeOperationEventService.UINodesDeleted -= this.OnUINodesDeleted;
				// Clearing the reference makes a second Dispose a no-op instead of detaching
				// handlers twice.
				this.uINodeOperationEventService = null;
			}
		}
	}
}

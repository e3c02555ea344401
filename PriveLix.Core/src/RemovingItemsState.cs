/*
 * Handles the file-operation messages of one remove-items operation. The constructor converts the
 * removed nodes and gives them to a RemovingStateHelper, disposing it if that throws. Query
 * messages are processed, and after-remove and per-item messages are ignored. EndRemoveItems
 * performs the removal and returns the context to its initial state, and any other message goes to
 * the base class.
 */
using System.Collections.Generic;

namespace PriveLix.Core
{
	public class RemovingItemsState : PriveLix.Core.AsyncProcGroup, System.IDisposable
	{
		private readonly PriveLix.Core.RemovingStateHelper stateHelper;

		public RemovingItemsState(PriveLix.Core.FileOperationsController context, PriveLix.VS.Interface.RemoveItemsEventArgs.Node[] nodes)
			: base(context)
		{
			this.stateHelper= new PriveLix.Core.RemovingStateHelper(context.OptionsAccessor);
			try
			{
				List<PriveLix.Core.Node> vsNodes = new List<Node>();
				foreach (PriveLix.VS.Interface.RemoveItemsEventArgs.Node node in nodes)
				{
					vsNodes.Add(new PriveLix.Core.Node(node.Path, node.IsDir));
				}
				this.stateHelper.AddNodes(vsNodes.ToArray());
			}
			catch
			{
				this.stateHelper.Dispose();
				throw;
			}
		}

		public void Dispose()
		{
			this.stateHelper.Dispose();
		}

		public override void ProcessMessage(PriveLix.Core.IFileOpMessageProxy msg)
		{
			if (msg.QueryRemove != null)
			{
				this.ProcessQueryRemove(msg.QueryRemove);
			}
			else if (msg.QueryRemoveEx != null)
			{
				this.ProcessQueryRemoveEx(msg.QueryRemoveEx);
			}
			else if (msg.AfterRemove != null ||
				msg.AfterRemoveEx != null		 ||
				msg.BeginRemoveItem != null ||
				msg.EndRemoveItem != null)
			{
				// Ignore messages.
			}
			else if (msg.EndRemoveItems != null)
			{
				// The helper restores entries that were backed up at construction but are now gone
				// from disk, then passes only those nodes to the executor.
				this.stateHelper.DoRemove(this.Context.Executor);
				// We are done.
				this.Context.ToInitialState();
			}
			else
				base.ProcessMessage(msg);
		}
	}
}

/*
 * Collects the items being removed and, when the removal sequence ends, has a helper remove them
 * and then returns the controller to its initial state. Remove queries are handled, after-remove
 * notices are ignored, and any other message goes to the base group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriveLix.VS.Interface;
using PriveLix.Subversion;

namespace PriveLix.Core
{
    public class RemovingItemState : AsyncProcGroup, IDisposable
    {
        private readonly RemovingStateHelper stateHelper;

        public RemovingItemState(FileOperationsController context, PriveLix.VS.Interface.RemoveItemsEventArgs.Node[] nodes)
            : base( context)
        {
            this.stateHelper = new RemovingStateHelper(context.OptionsAccessor);
            // If adding the nodes fails, the helper is disposed here, because the object never
            // finishes construction and its Dispose would not be called.
            try
            {
                var items = new List<Node>();
                foreach (var n in nodes)
                    items.Add(new Node(n.Path, n.IsDir));
                this.stateHelper.AddNodes(items.ToArray());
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

        public override void ProcessMessage(IFileOpMessageProxy msg)
        {
            if (msg.QueryRemove != null)
                ProcessQueryRemove(msg.QueryRemove);
            else if (msg.QueryRemoveEx != null)
                ProcessQueryRemoveEx(msg.QueryRemoveEx);
            else if (msg.AfterRemove != null || msg.AfterRemoveEx != null)
            {
                // skip
            }
            else if (msg.EndRemoveItem != null)
            {
                // The removal runs only on the end message, after every query has been seen, and
                // only then is the state left.
                this.stateHelper.DoRemove(this.Context.Executor);
                this.Context.ToInitialState();
            }
            else
                base.ProcessMessage( msg);
        }
    }
}

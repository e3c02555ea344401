using System;

namespace PriveLix.Core
{
    /// <summary>
    /// "Removing" state in the "File operations" state machine: Visual Studio deletes items from
    /// disk between BeginRemove and EndRemove. The items are backed up when the removal begins and,
    /// once it ends, the ones Visual Studio deleted are restored and handed to the executor, which
    /// deletes them the Subversion way.
    /// </summary>
    public class RemovingState : AsyncProcGroup, IDisposable
    {
        private readonly RemovingStateHelper stateHelper;

        public RemovingState(FileOperationsController context, params NodeWithMember[] nodes)
            : base(context)
        {
            this.stateHelper = new RemovingStateHelper(new OptionsAccessor());
            try
            {
                this.stateHelper.AddNodes(nodes);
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
            {
                ProcessQueryRemove(msg.QueryRemove);
            }
            else if (msg.AfterRemove != null)
            {
                // The items are taken from the begin message.
            }
            else if (msg.EndRemove != null)
            {
                this.stateHelper.DoRemove(Context.Executor);
                Context.ToInitialState();
            }
            else
            {
                base.ProcessMessage(msg);
            }
        }
    }
}

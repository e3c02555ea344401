using PriveLix.Utils;

namespace PriveLix.Core {
    /// <summary>
    /// Common state for any "asynchronous" FileOperationExecutor() related operation. This means,
    /// that execution flow now moves out from this state to VS or other managed component. "Asynchronous"
    /// here only means transferring control to other component (passing forwarded FileOperationExecutor()
    /// commands to managed object until EndSaveItem is received back again
    /// </summary>
    public class AsyncProcGroup : StateBase {
        public AsyncProcGroup(FileOperationsController context) : base(context) {
        }

        public override void ProcessMessage(IFileOpMessageProxy msg) {
            Log.Error("Unexpected message: {0}\n", msg.Message.GetType().Name);
            Context.ToAsyncProcErrorState();
        }
    }
}

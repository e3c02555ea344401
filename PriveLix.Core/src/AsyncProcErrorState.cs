/*
 * Absorbs file-operation messages after an asynchronous procedure error, counting nested begin/end
 * pairs so the controller returns to its initial state only when the outermost end arrives.
 */
using PriveLix.Utils;

namespace PriveLix.Core
{
	public class AsyncProcErrorState : StateBase
	{
		int level;

		public AsyncProcErrorState(FileOperationsController context) : base(context) {}

		public override void ProcessMessage(IFileOpMessageProxy msg)
		{
			Log.Info("AsyncProcErrorState: embedded message of type {0} is received", msg.Message.GetType().Name);

			if (IsBeginAsyncProcMessage(msg))
			{
				level++;
			}
			else if (IsEndAsyncProcMessage(msg) && level == 0)
			{
				Log.Info("File operations support is reverted to initial state.\n");
				Context.ToInitialState();
			}
			else if (IsEndAsyncProcMessage(msg) && level != 0)
			{
				level--;
			}
		}
	}
}

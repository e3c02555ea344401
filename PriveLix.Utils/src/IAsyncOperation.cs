using System;

namespace PriveLix.Utils
{
    /// <summary>
    /// An operation that AsyncExecutor runs on a pool thread.
    /// </summary>
    public interface IAsyncOperation : IDisposable
    {
        void Execute();

        void Cancel();
    }

    public delegate void AsyncOperationInvoker();

    public delegate void AsyncOperationEventHandler(IAsyncOperation operation);

    public delegate void AsyncOperationResultsHandler(IAsyncOperation operation, Exception occurredException);

    /// <summary>
    /// Runs a delegate on the thread that the switcher stands for and returns its result.
    /// </summary>
    public interface IThreadSwitcher
    {
        object Invoke(Delegate method, params object[] args);
    }
}

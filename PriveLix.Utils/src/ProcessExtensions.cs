/*
 * Awaits process exit through a duplicated process handle. ToTask yields false when the timeout
 * elapses, and that is raised as OperationCanceledException, so IsCanceledError treats a timeout
 * as a cancellation. The wait handle is disposed after the await.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Threading;

namespace PriveLix.Utils
{
    using Timeout = System.Threading.Timeout;

    public static class ProcessExtensions
    {
        public async static Task WaitForExitAsync(this Process process, int timeout = Timeout.Infinite, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var waitHandle = new ProcessWaitHandle(process.SafeHandle))
                if (!await waitHandle.ToTask(timeout, cancellationToken))
                    throw new OperationCanceledException(cancellationToken);
        }
    }
}

/*
 * Removes and renames files through a pooled worker process, and sets up and tears down that pool.
 * Each IO call borrows a worker from WorkerProcessPool.GlobalPool, writes an operation code and
 * full paths, flushes, then reads a status: 0 must be followed by a terminator of 1, 2 carries an
 * exception, and any other value is rejected. MSVN.Initialize must run before any IO call because
 * it creates the pool that IO reads; Terminate deactivates and clears it.
 */
using System.IO;
using PriveLix.Subversion.IPC;

namespace PriveLix.Subversion
{
    public static class IO
    {
        public static void Remove(string path)
        {
            System.Exception exception = null;
            using (PriveLix.Utils.ObjectPoolHandle<WorkerProcess> poolHandle = WorkerProcessPool.GlobalPool.Acquire())
            {
                WorkerProcess worker = poolHandle.Obj;

                // Resolved against this process's current directory, so the worker receives an
                // absolute path.
                path = Path.GetFullPath(path);

                worker.WriteInt32((int) IOCode.REMOVE);
                worker.WriteString(path);
                // Sends the request before the blocking read of the status code.
                worker.Flush();

                int status_code = worker.ReadInt32();

                switch (status_code)
                {
                    case 0:
                        ReadAndCheckSuccessTerminator(worker);
                        break;
                    case 2:
                        // The worker's exception is held here and thrown only after Release and
                        // the handle's disposal have run.
                        exception = worker.ReadException();
                        break;
                    default:
                        throw new UnknownIpcCodeException(status_code);
                }

                poolHandle.Release();
            }

            if (exception != null)
                throw exception;
        }

        public static void Rename(string from, string to)
        {
            System.Exception exception = null;
            using (PriveLix.Utils.ObjectPoolHandle<WorkerProcess> poolHandle = WorkerProcessPool.GlobalPool.Acquire())
            {
                WorkerProcess worker = poolHandle.Obj;

                from = Path.GetFullPath(from);
                to = Path.GetFullPath(to);

                worker.WriteInt32((int) IOCode.RENAME);
                worker.WriteString(from);
                worker.WriteString(to);
                worker.Flush();

                int status_code = worker.ReadInt32();

                switch (status_code)
                {
                    case 0:
                        ReadAndCheckSuccessTerminator(worker);
                        break;
                    case 2:
                        exception = worker.ReadException();
                        break;
                    default:
                        throw new UnknownIpcCodeException(status_code);
                }

                poolHandle.Release();
            }

            if (exception != null)
                throw exception;
        }

        /// <summary>
        /// After status 0 the worker must send exactly 1; any other value raises
        /// UnknownIpcCodeException with that value.
        /// </summary>
        private static void ReadAndCheckSuccessTerminator(WorkerProcess worker)
        {
            int code = worker.ReadInt32();
            if (code != 1)
                throw new UnknownIpcCodeException(code);
        }
    }

    public class MSVN
    {
        public static bool IsAspNetHackEnabled = false;

        public static void Initialize()
        {
            // Only whether the variable is set matters, not its value.
            IsAspNetHackEnabled = System.Environment.GetEnvironmentVariable("SVN_ASP_DOT_NET_HACK") != null;

            // Replaces GlobalPool outright and passes the flag to the pool, so these limits apply
            // to every later IO call.
            WorkerProcessPool.GlobalPool = new WorkerProcessPool(IsAspNetHackEnabled)
            {
                ObjectsLimit = 2,
                ReuseLimit = 1000,
            };
        }

        public static void Terminate()
        {
            // The null check and reset make a second Terminate, or one made before Initialize, do
            // nothing.
            if (WorkerProcessPool.GlobalPool != null)
            {
                WorkerProcessPool.GlobalPool.Deactivate();
                WorkerProcessPool.GlobalPool = null;
            }
        }
    }
}

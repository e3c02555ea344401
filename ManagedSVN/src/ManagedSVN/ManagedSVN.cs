/*
 * Defines the exception type raised for Subversion failures and static setup and teardown of the
 * shared worker process pool. Initialize must run before EnsureConfig, which takes a worker from
 * WorkerProcessPool.GlobalPool; Terminate deactivates the pool and clears the field. EnsureConfig
 * sends one command to a pooled worker, reads a status code, and either returns the worker to the
 * pool or disposes its handle and throws the exception the worker sent back.
 */
namespace ManagedSVN {
    using System;
    using System.Runtime.ExceptionServices;

    public class SvnException : Exception {
        public ErrorCode ErrorCode  ;
        public string LogFilePath;

        /// <summary>
        /// The raw integer code is cast to ErrorCode without a range check, so unlisted values are
        /// kept as they are.
        /// </summary>
        public SvnException(int apr_err, string msg, Exception child,string logFilePath)
            : base(msg, child) {
            ErrorCode = (ErrorCode)apr_err;
            LogFilePath = logFilePath;
        }
    
        public SvnException(ErrorCode apr_err, string msg, Exception child)
            : base(msg, child) {
            ErrorCode = apr_err;
            LogFilePath = null;
            }

        public SvnException(int apr_err, string msg, Exception child)
            : base(msg, child) {
            ErrorCode = (ErrorCode)apr_err;
            LogFilePath = null;
        }
    }

    public class MSVN {
        public static bool IsAspNetHackEnabled = false;

        /// <summary>
        /// Sets up the global pool of worker processes: it keeps at most two idle workers, each
        /// serving up to 1000 requests.
        /// </summary>
        public static void Initialize() {
            // Only the presence of the variable counts; any value turns the flag on.
            IsAspNetHackEnabled = Environment.GetEnvironmentVariable("SVN_ASP_DOT_NET_HACK") != null;

            WorkerProcessPool.GlobalPool = new WorkerProcessPool() {
                ObjectsLimit = 2,
                ReuseLimit = 1000,
            };
        }

        public static unsafe void Terminate() {
            // The null check makes a second Terminate call do nothing; after clearing, Initialize
            // must run again before EnsureConfig can acquire a worker.
            if (WorkerProcessPool.GlobalPool != null) {
                WorkerProcessPool.GlobalPool.Deactivate();
                WorkerProcessPool.GlobalPool = null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public static void EnsureConfig() {
            WorkerProcess worker = null;
            PriveLix.Utils.ObjectPoolHandle<WorkerProcess> handle = WorkerProcessPool.GlobalPool.Acquire();
            SvnException wrappedErrorCode = null;
            try
            {
                worker = handle.Obj;

                worker.WriteInt32(27); // CmdEnsureConfig
                worker.Flush();

                int Code = worker.ReadInt32();
                if (Code == 0x00) //SUCCESS
                {
                    int result = worker.ReadInt32();
                    if (result != 0x01)
                        throw new UnknownIpcCodeException(result);
                    // Only on a success reply is the worker returned to the pool; nulling the
                    // handle stops the finally block from disposing it.
                    handle.Release();
                    handle = null;
                }
                else if (Code == 0x02) //ERROR
                {
                    // An error reply is held rather than thrown here, so the handle is disposed in
                    // the finally block first.
                    wrappedErrorCode = worker.ReadException();
                }
                else
                    throw new UnknownIpcCodeException(Code);
            }
            finally
            {
                if (handle != null)
                { handle.Dispose(); handle = null; }
            }
                

            // The worker's exception is thrown only after the handle has been disposed.
            if (wrappedErrorCode != null)
                throw wrappedErrorCode;

        }

    }

}

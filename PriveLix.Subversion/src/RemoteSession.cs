/*
 * Holds a pooled worker process for one remote session, with the repository root URL and relative
 * path it was opened for. LockWorker and UnlockWorker keep a count of current users. Dispose sends
 * the close code only when that count is zero, and in either case disposes the pool handle.
 */
using System;
using PriveLix.Subversion.IPC;

namespace PriveLix.Subversion
{
    public sealed class RemoteSession : IDisposable
    {
        private PriveLix.Utils.ObjectPoolHandle<WorkerProcess> lockedWorker;

        private readonly string repositoryRootUrl;
        private readonly string relativePath;

        private int lockCount;

        internal RemoteSession(PriveLix.Utils.ObjectPoolHandle<WorkerProcess> lockedWorker, string repositoryRootUrl, string relativePath)
        {
            this.lockedWorker = lockedWorker;

            this.repositoryRootUrl = repositoryRootUrl;
            this.relativePath = relativePath;

            this.lockCount = 0;
        }

        public void Dispose()
        {
            // With a nonzero count, such as one LockWorker lacking its UnlockWorker, no close code
            // is sent and the handle is only disposed.
            if ((lockedWorker != null) && (lockCount == 0))
            {
                // CLOSE_SESSION
                try
                {
                    lockedWorker.Obj.WriteInt32((int) RemoteCode.CLOSE_SESSION);
                    lockedWorker.Obj.Flush();
                    // Reading the reply waits for the worker to answer; if any step throws,
                    // Release is skipped but the handle is still disposed.
                    lockedWorker.Obj.ReadInt32();

                    lockedWorker.Release();
                }
                catch (Exception)
                {
                }

                lockedWorker.Dispose();
                // Clearing the field makes a second Dispose do nothing.
                lockedWorker = null;
            }
            else if (lockedWorker != null)
            {
                lockedWorker.Dispose();
                lockedWorker = null;
            }
        }

        public WorkerProcess LockWorker()
        {
            ++lockCount;

            return lockedWorker.Obj;
        }

        public void UnlockWorker()
        {
            --lockCount;
        }

        public string GetRepositoryRootUrl()
        {
            return repositoryRootUrl;
        }

        public string GetRelativePath()
        {
            return relativePath;
        }
    }
}

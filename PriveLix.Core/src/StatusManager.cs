/*
 * Serves the statuses of the connected working copy. A StatusUpdater holds the cached tree; a
 * background thread drains its queue (at once after UpdateWorkingCopy, after a short quiet period
 * for queued paths) and raises PathStatusChanged with the paths whose status changed. The event is
 * raised on the thread that created the manager when that thread has a synchronization context
 * (the UI thread), otherwise on the work thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public class StatusManager : IStatusManager, IStatusProvider, IDisposable
    {
        private readonly StatusUpdater updater = new StatusUpdater();
        /// <summary>
        /// Captured in the constructor; when null, FirePathStatusChanged raises the event directly
        /// on the work thread.
        /// </summary>
        private readonly SynchronizationContext syncContext;

        /// <summary>
        /// Set by UpdatePaths; the work thread only marks work pending and then waits for a quiet
        /// period.
        /// </summary>
        private readonly AutoResetEvent queueNotEmpty = new AutoResetEvent(false);
        /// <summary>
        /// Set by UpdateWorkingCopy; processed on the next wake without waiting.
        /// </summary>
        private readonly AutoResetEvent immediateUpdate = new AutoResetEvent(false);
        /// <summary>
        /// Manual-reset, so it stays signalled after the first wait returns and IsStopping can
        /// still see it during Process.
        /// </summary>
        private readonly ManualResetEvent stopThread = new ManualResetEvent(false);
        private Thread workThread;
        /// <summary>
        /// Volatile because the UI thread writes it while the work thread and posted callbacks read
        /// it.
        /// </summary>
        private volatile bool connected;

        public StatusManager()
        {
            this.syncContext = SynchronizationContext.Current;
        }

        public event IsPathEditedHandler IsPathEdited
        {
            add { this.updater.IsPathEdited += value; }
            remove { this.updater.IsPathEdited -= value; }
        }

        public event PathStatusChangedEventHandler PathStatusChanged;

        public void Connect(string wcroot)
        {
            // Stops any previous work thread first, so a reconnect does not leave the old thread
            // running.
            Disconnect();

            this.updater.Connect(wcroot);
            this.connected = true;

            // Disconnect leaves the event set; without this reset the new thread would return on
            // its first wait.
            this.stopThread.Reset();
            this.workThread = new Thread(Work);
            this.workThread.IsBackground = true;
            this.workThread.Name = "StatusManager.WorkThread";
            this.workThread.Start();
        }

        public void Disconnect()
        {
            // Cleared before the join, so a posted event that runs while disconnected is dropped
            // by RaisePathStatusChanged.
            this.connected = false;
            if (this.workThread != null)
            {
                this.stopThread.Set();
                // Blocks until the thread returns; a Process already running finishes its status
                // load first, since cancellation is checked only after the load.
                this.workThread.Join();
                this.workThread = null;
            }
            this.updater.Disconnect();
        }

        public void Dispose()
        {
            Disconnect();
        }

        public void UpdatePaths(params string[] paths)
        {
            // Nothing is signalled when disconnected, for a null array, or when every path is
            // null.
            if (this.connected && paths != null && this.updater.UpdatePaths(paths))
            {
                this.queueNotEmpty.Set();
            }
        }

        public void UpdateWorkingCopy(bool fullRefresh)
        {
            if (this.connected && this.updater.UpdateWorkingCopy(fullRefresh))
            {
                this.immediateUpdate.Set();
            }
        }

        public NodeStatus GetStatus(string path)
        {
            return this.updater.GetStatus(path);
        }

        public NodeStatus GetWCStatus()
        {
            return this.updater.GetWCStatus();
        }

        public RawStatus GetActualStatus(string path)
        {
            return this.updater.GetActualStatus(path);
        }

        public int GetLocksCount(string path)
        {
            return this.updater.GetLocksCount(path);
        }

        public int GetWCLocksCount()
        {
            return this.updater.GetWCLocksCount();
        }

        public bool HasEmptyPristineFile(string path, bool loadStatusFromDisk)
        {
            return this.updater.HasEmptyPristineFile(path, loadStatusFromDisk);
        }

        public IEnumerable<PathRawStatus> GetPendingChanges()
        {
            return this.updater.GetPendingChanges();
        }

        /// <summary>
        /// Queued paths wait until no new path arrives for one period, so a burst of file system
        /// notifications is read in one pass; UpdateWorkingCopy is processed at once.
        /// </summary>
        private void Work()
        {
            bool pending = false;
            WaitHandle[] events = new WaitHandle[] { this.stopThread, this.queueNotEmpty, this.immediateUpdate };
            while (true)
            {
                // When several handles are set, WaitAny returns the lowest index, so a stop wins.
                // With no signal for 300 ms it returns WaitTimeout, which reaches the pending
                // check below. Example: paths queued at 0, 100 and 250 ms are processed together
                // near 550 ms.
                int waitResult = WaitHandle.WaitAny(events, 300, false);
                if (waitResult == 0)
                {
                    return;
                }
                if (waitResult == 1)
                {
                    pending = true;
                    continue;
                }
                // An immediate update also drains any queued paths, since both share the updater's
                // queue, and it clears pending.
                if (waitResult == 2 || pending)
                {
                    pending = false;
                    try
                    {
                        // Null results mean nothing changed or the pass was canceled, so no event
                        // is raised.
                        StatusUpdater.ProcessResults results = this.updater.Process(IsStopping);
                        if (results != null)
                        {
                            FirePathStatusChanged(results.Paths, results.FullRefresh);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.ReportException(e);
                    }
                }
            }
        }

        private bool IsStopping()
        {
            // A zero timeout polls without blocking or consuming the signal.
            return this.stopThread.WaitOne(0, false);
        }

        private void FirePathStatusChanged(string[] paths, bool fullRefresh)
        {
            if (this.syncContext == null)
            {
                RaisePathStatusChanged(paths, fullRefresh);
                return;
            }
            // Post returns at once; the work thread does not wait for the handlers.
            this.syncContext.Post(delegate { RaisePathStatusChanged(paths, fullRefresh); }, null);
        }

        private void RaisePathStatusChanged(string[] paths, bool fullRefresh)
        {
            // Copied to a local so an unsubscribe between the check and the call cannot leave a
            // null.
            PathStatusChangedEventHandler handler = this.PathStatusChanged;
            if (!this.connected || handler == null)
            {
                return;
            }
            try
            {
                handler(paths, fullRefresh);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }
    }
}

/*
 * Tracks which Subversion working-copy paths need their status reloaded, and turns those requests
 * into updates of a multi-root status holder. Change notifications only add paths to a
 * StatusUpdaterQueue and report whether a pass is needed. Process then takes the whole queue at
 * once, maps the paths to working-copy roots, drops roots whose changed paths are all ignored,
 * loads fresh status for each remaining root and commits the resulting transactions under the
 * state's lock. Readers such as GetStatus and GetPendingChanges take the same lock, so they do not
 * run while transactions are being committed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.VisualStudio.Threading;
using PriveLix.Subversion;
using PriveLix.TSVN;
using PriveLix.Utils;
using WcStatusKind = ManagedSVN.WcStatusKind;

namespace PriveLix.Core
{
    /// <summary>
    /// Point-in-time copy of both pending path sets, so callers can read them without holding the
    /// queue's lock.
    /// </summary>
    public record StatusUpdaterQueueSnapshot
    {
        public IReadOnlyList<string> PathsToUpdateStatus { get; }
        public IReadOnlyList<string> PathsToUpdateEditedStatus { get; }

        public StatusUpdaterQueueSnapshot(IReadOnlyList<string> pathsToUpdateStatus, IReadOnlyList<string> pathsToUpdateEditedStatus)
        {
            PathsToUpdateStatus = pathsToUpdateStatus;
            PathsToUpdateEditedStatus = pathsToUpdateEditedStatus;
        }
    }

    /// <summary>
    /// Thread-safe pending-work buffer with two sets, one for full status reloads and one for
    /// edited-status refreshes, both guarded by a single lock.
    /// </summary>
    public class StatusUpdaterQueue
    {
        /// <summary>
        /// Guards both sets, so a snapshot sees them in a consistent state relative to each other.
        /// </summary>
        private readonly object locker;

        /// <summary>
        /// Sets, not lists: reporting the same path twice before the next dequeue leaves a single
        /// entry.
        /// </summary>
        private readonly HashSet<string> pathsToUpdateStatus;
        private readonly HashSet<string> pathsToUpdateEditedStatus;

        public StatusUpdaterQueue()
        {
            locker = new object();

            pathsToUpdateStatus = new HashSet<string>();
            pathsToUpdateEditedStatus = new HashSet<string>();
        }

        public void EnqueuePathToUpdateStatus(string path)
        {
            lock (locker)
            {
                // Returns false for a duplicate, which is ignored here; the path stays queued
                // once.
                pathsToUpdateStatus.Add(path);
            }
        }

        public void EnqueuePathToUpdateEditedStatus(string path)
        {
            lock (locker)
            {
                pathsToUpdateEditedStatus.Add(path);
            }
        }

        /// <summary>
        /// Copies into an exact-size array. Callers hold locker, because enumerating a HashSet
        /// while another thread adds to it is not allowed.
        /// </summary>
        private static IReadOnlyList<string> CopyQueue(IReadOnlyCollection<string> queue)
        {
            var result = new string[queue.Count];

            var index = 0;
            foreach (var path in queue)
            {
                result[index] = path;
                index++;
            }

            return result;
        }

        /// <summary>
        /// Both copies, and the optional clear, happen inside one lock, so a path enqueued
        /// concurrently is either in this snapshot or left for the next one, never lost between
        /// copy and clear.
        /// </summary>
        private StatusUpdaterQueueSnapshot CreateQueueSnapshot(bool clear)
        {
            IReadOnlyList<string> pathsToUpdateStatus;
            IReadOnlyList<string> pathsToUpdateEditedStatus;

            lock (locker)
            {
                pathsToUpdateStatus = CopyQueue(this.pathsToUpdateStatus);
                pathsToUpdateEditedStatus = CopyQueue(this.pathsToUpdateEditedStatus);

                if (clear)
                {
                    this.pathsToUpdateStatus.Clear();
                    this.pathsToUpdateEditedStatus.Clear();
                }
            }

            return new StatusUpdaterQueueSnapshot(pathsToUpdateStatus, pathsToUpdateEditedStatus);
        }

        /// <summary>
        /// Used by processing: takes every pending path and empties the queue.
        /// </summary>
        public StatusUpdaterQueueSnapshot DequeueAll()
        {
            return CreateQueueSnapshot(true);
        }

        /// <summary>
        /// Used to ask whether work is pending without consuming it; the queue is left unchanged.
        /// </summary>
        public StatusUpdaterQueueSnapshot PeekAll()
        {
            return CreateQueueSnapshot(false);
        }
    }

    /// <summary>
    /// Owns the cached working-copy status and the queue of pending updates. Process refreshes the
    /// cache from the queue, and the query methods read the cache under locker.
    /// </summary>
    public class StatusUpdaterState
    {
        /// <summary>
        /// Per-root kind of work; a full status load also reads edited status (see LoadStatus), so
        /// it covers the edited-status kind.
        /// </summary>
        private enum UpdateRequestKind
        {
            UpdateStatus,
            UpdateEditedStatus
        }

        /// <summary>
        /// Result of resolving queued paths: at most one request kind per working-copy root.
        /// </summary>
        private class FilteredQueue
        {
            public IReadOnlyDictionary<IStatusHolderRoot, UpdateRequestKind> RootsToUpdate { get; }

            public bool IsEmpty => RootsToUpdate.Count == 0;

            public FilteredQueue(IReadOnlyDictionary<IStatusHolderRoot, UpdateRequestKind> rootsToUpdate)
            {
                RootsToUpdate = rootsToUpdate;
            }
        }

        /// <summary>
        /// Serializes transaction commits with every read of holder, and with the ignore checks in
        /// FilterQueue.
        /// </summary>
        private readonly object locker;
        private readonly IMultiRootStatusHolder holder;
        /// <summary>
        /// Number of Process calls in flight, changed with Interlocked; nonzero makes
        /// IsStatusHolderActual report the cache as stale.
        /// </summary>
        private int activeProcessesCount;

        private readonly StatusUpdaterQueue queue;
        /// <summary>
        /// Starts true and is handed out, then reset, by the first pass that commits, so the first
        /// result asks for a full refresh.
        /// </summary>
        private bool needFullRefresh;

        private readonly IEditedStatusProvider editedStatusProvider;

        public StatusUpdaterState(IEditedStatusProvider editedStatusProvider, WcRootSet wcRoots)
        {
            locker = new object();

            holder = new MultiRootStatusHolder(wcRoots);
            activeProcessesCount = 0;

            queue = new StatusUpdaterQueue();
            needFullRefresh = true;
            this.editedStatusProvider = editedStatusProvider;
        }

        /// <summary>
        /// Counts itself as active for the whole pass, including on exceptions, so GetActualStatus
        /// falls back to disk reads while the cache is being rebuilt.
        /// </summary>
        public StatusUpdater.ProcessResults Process(CancellationToken cancellationToken)
        {
            Interlocked.Increment(ref activeProcessesCount);
            try
            {
                return ProcessImpl(cancellationToken);
            }
            finally
            {
                Interlocked.Decrement(ref activeProcessesCount);
            }
        }

        /// <summary>
        /// Edited-status paths are handled first and plain status paths second, so a root named by
        /// both ends up as UpdateStatus, the kind that also reloads edited status. Paths that
        /// resolve to no root are dropped.
        /// </summary>
        private FilteredQueue FilterQueue(StatusUpdaterQueueSnapshot queueSnapshot)
        {
            var filteredRootsToUpdate = new Dictionary<IStatusHolderRoot, UpdateRequestKind>();

            if (queueSnapshot.PathsToUpdateEditedStatus.Count > 0)
            {
                foreach (var path in queueSnapshot.PathsToUpdateEditedStatus)
                {
                    var holderRoot = holder.TryResolvePath(path);
                    if (holderRoot != null)
                    {
                        // Several edited paths under one root collapse into one entry.
                        filteredRootsToUpdate[holderRoot.Root] = UpdateRequestKind.UpdateEditedStatus;
                    }
                }
            }

            if (queueSnapshot.PathsToUpdateStatus.Count > 0)
            {
                // Normalizing before deduplicating makes two spellings of one path resolve and
                // count once.
                var normalizedPaths = new HashSet<string>();
                foreach (var path in queueSnapshot.PathsToUpdateStatus)
                {
                    normalizedPaths.Add(PathNormalizer.NormalizePath(path));
                }

                var resolvedPaths = new Dictionary<IStatusHolderRoot, List<StatusHolderPath>>();

                foreach (var normalizedPath in normalizedPaths)
                {
                    var holderRoot = holder.TryResolvePath(normalizedPath);
                    if (holderRoot != null)
                    {
                        if (!resolvedPaths.TryGetValue(holderRoot.Root, out var list))
                        {
                            list = new List<StatusHolderPath>();
                            resolvedPaths[holderRoot.Root] = list;
                        }

                        list.Add(holderRoot);
                    }
                }

                // Per root, the resolved paths are reduced with PathWood.GetWoodRoots keyed by
                // their full paths before the ignore check.
                var woodRoots = new Dictionary<IStatusHolderRoot, StatusHolderPath[]>();
                foreach (var keyValue in resolvedPaths)
                {
                    woodRoots.Add(keyValue.Key, PathWood.GetWoodRoots(keyValue.Value, item => item.GetFullPath()));
                }

                // IsIgnored reads root state that commits change, so it runs under the same lock
                // as Commit.
                lock (locker)
                {
                    foreach (var pair in woodRoots)
                    {
                        bool IsAllIgnored(IEnumerable<StatusHolderPath> paths)
                        {
                            foreach (var path in paths)
                            {
                                if (!path.Root.IsIgnored(path.RelativePath))
                                {
                                    return false;
                                }
                            }
                            return true;
                        }

                        // A root is scheduled as soon as one of its paths is not ignored. If every
                        // change under it is ignored, the root is skipped; with no other requests,
                        // the pass returns null.
                        if (!IsAllIgnored(pair.Value))
                        {
                            filteredRootsToUpdate[pair.Key] = UpdateRequestKind.UpdateStatus;
                        }
                    }
                }
            }

            return new FilteredQueue(filteredRootsToUpdate);
        }

        private StatusUpdater.ProcessResults ProcessImpl(CancellationToken cancellationToken)
        {
            // The queue is emptied before any loading. Paths enqueued during this pass wait for
            // the next Process call.
            var queueSnapshot = queue.DequeueAll();
            var filteredQueue = FilterQueue(queueSnapshot);
            // Nothing relevant changed: return null without touching needFullRefresh or creating
            // an SvnClient.
            if (filteredQueue.IsEmpty)
            {
                return null;
            }

            try
            {
                // Transactions are only begun while loading; nothing reaches the holder until the
                // Commit loop below.
                var transactions = new List<IStatusHolderRootTransaction>(filteredQueue.RootsToUpdate.Count);

                using (var client = new SvnClient())
                {
                    foreach (var keyValue in filteredQueue.RootsToUpdate)
                    {
                        var root = keyValue.Key;
                        var kind = keyValue.Value;

                        if (kind == UpdateRequestKind.UpdateStatus)
                        {
                            IReadOnlyList<RecursiveStatus> statuses;

                            try
                            {
                                // A failure for one root is logged and that root is skipped, so
                                // other roots still update; cancellation is rethrown instead.
                                statuses = LoadStatus(client, root.RootPath, cancellationToken);
                            }
                            catch(Exception e)
                            {
                                if (cancellationToken.IsCancellationRequested)
                                    throw;

                                Log.ReportException(e);
                                statuses = null;
                            }


                            // A null result (failed load) or an empty one begins no transaction,
                            // and that root keeps its previous cached status.
                            if (statuses != null && statuses.Count > 0)
                            {
                                var transaction = root.BeginUpdateFull(statuses);
                                transactions.Add(transaction);
                            }
                        }
                        else if (kind == UpdateRequestKind.UpdateEditedStatus)
                        {
                            var transaction = root.BeginUpdateEditedStatuses(editedStatusProvider);
                            transactions.Add(transaction);
                        }
                        else
                        {
                            throw new InvalidOperationException("Unexpected update request kind.");
                        }
                    }
                }

                // After cancellation the begun transactions are never committed, so the cache
                // keeps its previous state.
                if (cancellationToken.IsCancellationRequested)
                    return null;

                var pathsToRefreshTree = new HashSet<string>();

                // Commits run under locker so readers see either the old or the new status of a
                // root, and each commit adds the paths whose tree display must be refreshed.
                lock (locker)
                {
                    // Reads and clears the flag in the same lock, so one result carries the
                    // full-refresh request and later ones do not.
                    var needFullRefresh = this.needFullRefresh;
                    this.needFullRefresh = false;

                    foreach (var transaction in transactions)
                    {
                        transaction.Commit(pathsToRefreshTree);
                    }

                    return new StatusUpdater.ProcessResults(CollectionUtils.ToArray(pathsToRefreshTree), needFullRefresh);
                }
            }
            catch(Exception e)
            {
                // Any other failure, including during commit, is logged and the pass returns null;
                // cancellation propagates to the caller.
                if (cancellationToken.IsCancellationRequested)
                    throw;

                Log.ReportException(e);

                return null;
            }
        }

        /// <summary>
        /// Null entries are skipped. The result is Normal when at least one path was queued, and
        /// None for an empty array or all nulls.
        /// </summary>
        public StatusUpdaterSchedule OnFileSystemPathsChanged(params string[] paths)
        {
            var result = StatusUpdaterSchedule.None;

            foreach (var path in paths)
            {
                if (path == null)
                    continue;

                queue.EnqueuePathToUpdateStatus(path);
                result = StatusUpdaterSchedule.Normal;
            }

            return result;
        }

        /// <summary>
        /// Queues a saved document for a full status reload of its root; a null path requests
        /// nothing.
        /// </summary>
        public StatusUpdaterSchedule OnDocSaved(string path)
        {
            if (path != null)
            {
                queue.EnqueuePathToUpdateStatus(path);
                return StatusUpdaterSchedule.Normal;
            }

            return StatusUpdaterSchedule.None;
        }

        /// <summary>
        /// Queues every root path, which after filtering schedules a full status load of each root.
        /// With no roots it returns None.
        /// </summary>
        public StatusUpdaterSchedule UpdateWorkingCopy()
        {
            var result = StatusUpdaterSchedule.None;

            foreach (var root in holder.Roots)
            {
                queue.EnqueuePathToUpdateStatus(root.RootPath);
                result = StatusUpdaterSchedule.Normal;
            }

            return result;
        }

        /// <summary>
        /// Queues only an edited-status refresh, which is lighter than a full reload unless the
        /// same root also has status changes queued.
        /// </summary>
        public StatusUpdaterSchedule OnEditedStatusChanged(string path)
        {
            if (path != null)
            {
                queue.EnqueuePathToUpdateEditedStatus(path);
                return StatusUpdaterSchedule.Normal;
            }

            return StatusUpdaterSchedule.None;
        }

        /// <summary>
        /// Reads lock counts from the cached holder under locker; nothing is loaded from disk.
        /// </summary>
        public int GetLocksCount(string path)
        {
            lock (locker)
            {
                return holder.GetLocksCount(path);
            }
        }

        public int GetIntegralWCLocksCount()
        {
            lock (locker)
            {
                return holder.GetIntegralLocksCount();
            }
        }

        /// <summary>
        /// Chooses between a fresh Subversion query and the cached entry. The caller passes holder
        /// and already holds locker.
        /// </summary>
        private RawStatus LoadRawStatus(IMultiRootStatusHolder lockedHolder, string path, bool loadStatusFromDisk, CancellationToken cancellationToken)
        {
            if (loadStatusFromDisk)
            {
                return LoadStatusFromDisk(path, cancellationToken);
            }
            else
            {
                return lockedHolder.GetStatus(path).RawStatus;
            }
        }

        /// <summary>
        /// Runs entirely under locker, including the disk query when loadStatusFromDisk is true, so
        /// other locked readers wait for it.
        /// </summary>
        public bool HasEmptyPristineFile(string path, bool loadStatusFromDisk)
        {
            lock (locker)
            {
                var information = LoadRawStatus(holder, path, loadStatusFromDisk, CancellationToken.None);

                // Decision order: Modified or Replaced gives false; Added without copy gives true;
                // any other non-copied node gives false; a copy whose source URL and revision the
                // holder records as a deleted item gives false; any other copy gives true.
                if (information.NodeStatus == WcStatusKind.Modified)
                    return false;
                else if (information.NodeStatus == WcStatusKind.Replaced)
                    return false;
                else if (information.NodeStatus == WcStatusKind.Added && !information.Copied)
                    return true;
                else if (!information.Copied)
                    return false;
                else if (holder.ContainsDeletedItem(information.CopiedFromURL, information.CopiedFromRev))
                    return false;

                return true;
            }
        }

        public NodeStatus GetStatus(string path)
        {
            lock (locker)
            {
                return holder.GetStatus(path);
            }
        }

        /// <summary>
        /// Uses the cache only when no pass is running and nothing relevant is queued; otherwise
        /// asks Subversion directly, falling back to the cache if that query throws.
        /// </summary>
        public RawStatus GetActualStatus(string path)
        {
            // Checked without locker, so the answer can change right after it is read; it only
            // picks which source to read.
            bool statusHolderIsActual = IsStatusHolderActual();
            
            if (statusHolderIsActual)
                return GetStatus(path).RawStatus;
            
            try
            {
                return LoadStatusFromDisk(path, CancellationToken.None);
            }
            catch
            {
                return GetStatus(path).RawStatus;
            }
        }

        /// <summary>
        /// Paths outside every known root, and paths for which Subversion returns no status, give
        /// RawStatus.UnknownStatus without error.
        /// </summary>
        private RawStatus LoadStatusFromDisk(string path, CancellationToken cancellationToken)
        {
            if (holder.TryResolvePath(path) != null)
            {
                using (var client = new SvnClient())
                {
                    // Subversion is queried with the on-disk casing of the path.
                    var correctedPath = FileNameCaseResolver.CorrectPath(path);
                    var status = FileStatusReceiver.GetStatus(client, correctedPath, cancellationToken);
                    if (status != null)
                    {
                        return RawStatus.Create(status);
                    }
                }
            }
            return RawStatus.UnknownStatus;
        }

        /// <summary>
        /// Stale when a pass is running or when the queue, peeked and filtered like a real pass,
        /// would schedule any root. A queued change to an ignored file therefore still counts as
        /// current.
        /// </summary>
        private bool IsStatusHolderActual()
        {
            // Volatile read, because the counter is changed by Interlocked from other threads and
            // this read takes no lock.
            bool statusUpdaterIsRunning = Thread.VolatileRead(ref this.activeProcessesCount) != 0;
            if (statusUpdaterIsRunning)
                return false;

            var queueSnapshot = queue.PeekAll();
            var filteredQueue = FilterQueue(queueSnapshot);
            if (!filteredQueue.IsEmpty)
                return false;

            return true;
        }

        public VisualStatus GetIntegralWCStatus()
        {
            lock (locker)
            {
                return holder.GetIntegralStatus();
            }
        }

        public IReadOnlyList<PendingChangesRoot> GetPendingChanges()
        {
            lock (locker)
            {
                return holder.GetPendingChanges();
            }
        }

        /// <summary>
        /// Recursive status of one root with depth Infinity. Each entry is stored relative to the
        /// case-corrected root path and carries its edited status, so a full load also refreshes
        /// edited status.
        /// </summary>
        private IReadOnlyList<RecursiveStatus> LoadStatus(SvnClient client, string path, CancellationToken cancellationToken)
        {
            var rootPath = FileNameCaseResolver.CorrectPath(path);

            var statuses = new List<RecursiveStatus>();
            client.GetStatus(rootPath, SvnDepth.Infinity, true, true, false, (anyPath, status) =>
            {
                var relativePath = GetRelativePath(rootPath, anyPath);
                var editedStatus = editedStatusProvider.GetEditedStatus(anyPath);
                
                statuses.Add(new RecursiveStatus(relativePath, RawStatus.Create(status), editedStatus));
            }, cancellationToken);

            return statuses;
        }

        /// <summary>
        /// Strips the root prefix by length and then one leading backslash: root C:\wc with path
        /// C:\wc\src\a.cs gives src\a.cs, and the root itself gives an empty string. Remove throws
        /// ArgumentOutOfRangeException if path is shorter than rootPath.
        /// </summary>
        private static string GetRelativePath(string rootPath, string path)
        {
            var relativePath = path.Remove(0, rootPath.Length);

            //Note: we cannot use "relativePath[0] == Path.DirectorySeparatorChar" here cause it's platform specified
            if (relativePath.Length > 0 && relativePath[0] == '\\')
            {
                relativePath = relativePath.Remove(0, 1);
            }

            return relativePath;
        }
    }

    internal class VisualStatusUtils
    {
        /// <summary>
        /// Picks the larger enum value, so the declaration order of VisualStatus decides which
        /// status wins when two are merged.
        /// </summary>
        public static VisualStatus MergeStatus(VisualStatus a, VisualStatus b)
        {
            return (a > b ? a : b);
        }
    }
}

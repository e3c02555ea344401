/*
 * Keeps a cached status tree for one working copy and refreshes it from a background caller.
 * Callers queue paths with UpdatePaths or UpdateWorkingCopy, and each Process call drains that
 * queue, normalizes it and drops paths outside the root or ignored ones. It then loads status for
 * the remaining roots through a ManagedSVN.Client and merges the result into the holder, returning
 * what changed. Connect must run first, because it sets the root and holder that every other
 * member reads. Two locks split the state: queueLock guards only the queue, and locker guards
 * holder, wcRoot and needFullRefresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using PriveLix.Utils;

namespace PriveLix.Core
{
	// Implements asynchronous status refreshing
	public class StatusUpdater
	{
		/// <summary>
		/// Number of Process calls in progress, changed only through Interlocked; while it is
		/// nonzero, IsStatusHolderActual reports the cache as stale.
		/// </summary>
		int activeProcessesCount;
		/// <summary>
		/// Set by Connect and by a full UpdateWorkingCopy; the next Process that reaches the holder
		/// reads and clears it under locker and reports it as FullRefresh.
		/// </summary>
		bool needFullRefresh;
		string wcRoot;

		readonly object locker = new object();
		IStatusHolder holder;
		/// <summary>
		/// Pending paths as strings, guarded by queueLock; duplicates are kept here and left for
		/// PathListNormalizer to handle.
		/// </summary>
		readonly ArrayList queue = new ArrayList();
		readonly object queueLock = new object();

		public void Connect(string wcRootPath)
		{
			lock (locker)
			{
				this.wcRoot = wcRootPath;
				this.holder = new StatusHolder(this.wcRoot);
				this.needFullRefresh = true;
			}
		}

		public void Disconnect()
		{
			// The queue and holder are cleared under their own locks one after the other, so the
			// two locks are never held together.
			lock (queueLock)
			{
				queue.Clear();
			}

			lock (locker)
			{
				holder = null;
			}
		}

		public delegate bool IsCanceledCallback();

		public class ProcessResults
		{
			public string[] Paths;
			public bool FullRefresh;
			public bool RootURLChanged;

			public ProcessResults(string[] paths, bool fullRefresh, bool rootURLChanged)
			{
				Paths = paths;
				FullRefresh = fullRefresh;
				RootURLChanged = rootURLChanged;
			}

			public ProcessResults(string[] paths, bool fullRefresh)
				: this(paths, fullRefresh, false)
			{
			}
		}

        public event IsPathEditedHandler IsPathEdited;

        /// <summary>
        /// The counter covers the whole pass, including the slow status load, so GetActualStatus
        /// called meanwhile reads from disk instead of the cache.
        /// </summary>
        public ProcessResults Process(IsCanceledCallback isCanceled)
		{
			Interlocked.Increment(ref activeProcessesCount);
			try
			{
				return ProcessImpl(isCanceled);
			}
			finally
			{
				Interlocked.Decrement(ref activeProcessesCount);
			}
		}

        /// <summary>
        /// Each stage returns early on an empty list. Example: three queued paths, one outside the
        /// root and one ignored, leave one path; with none inside the root, RemoveIgnored is never
        /// called.
        /// </summary>
        private string[] FilterQueue(string[] raw)
        {
            // A change under the administrative folder (.svn/wc.db, ...) reloads the folder it controls.
            string[] normalized = PathListNormalizer.Normalize(Array.ConvertAll(raw, PathNormalizer.NormalizePath));
            if (normalized.Length == 0)
            {
                return normalized;
            }

            string[] descendant = RemovePathsOutOfWcRoot(normalized);
            if (descendant.Length == 0)
            {
                return descendant;
            }

            string[] unignored = RemoveIgnored(descendant);
            return unignored;
        }

		private ProcessResults ProcessImpl(IsCanceledCallback isCanceled)
		{
			string[] rawQueue;
			lock (queueLock)
			{
				// The snapshot and the clear happen under one lock, so paths queued after this
				// point stay in the queue for the next pass.
				rawQueue = (string[])queue.ToArray(typeof(string));
				queue.Clear();
			}

            string[] filteredQueue = FilterQueue(rawQueue);
            if (filteredQueue.Length > 0)
            {
                // The list returned by PathWood.GetWoodRoots replaces the filtered one, and each
                // of its entries is loaded as a separate status root.
                filteredQueue = new PathWood(filteredQueue).GetWoodRoots();
                try
                {
                    StatusRoot[] statusRoots = LoadStatus(filteredQueue);
                    // Cancellation is checked only after the load; a canceled pass returns null,
                    // and the paths it took from the queue are not put back.
                    if (isCanceled())
                    {
                        return null;
                    }

                    bool fullCleanupLocal = false;
                    bool rootURLWasChangedLocal = false;

                    string[] updated;
                    lock (locker)
                    {
                        // The flag is read, cleared and the merge done under one lock, so a
                        // Connect that sets it afterwards is picked up by the next pass.
                        fullCleanupLocal = needFullRefresh;
                        needFullRefresh = false;
                        updated = holder.UpdateStatuses(statusRoots);
                    }
                    // Null means nothing to report; the same null comes from an empty filtered
                    // queue, a cancel or a caught exception.
                    if (updated.Length > 0 || fullCleanupLocal || rootURLWasChangedLocal)
                    {
                        return new ProcessResults(updated, fullCleanupLocal, rootURLWasChangedLocal);
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    // Exceptions from the load or the merge are logged and swallowed, and the pass
                    // ends by returning null.
                    Log.ReportException(ex);
                }
            }

            return null;
		}

		string[] RemovePathsOutOfWcRoot(string[] paths)
		{
			// Taken because Connect may replace wcRoot while the filter runs.
			lock (locker)
			{
				List<string> descendantPathsLocal = new List<string>();
				for (int i = 0; i < paths.Length; i++)
				{
					if (FileUtils.IsPathDescendant(wcRoot, paths[i]))
					{
						descendantPathsLocal.Add(paths[i]);
					}
				}
				return descendantPathsLocal.ToArray();
			}
		}

		string[] RemoveIgnored(IEnumerable paths)
		{
			lock (locker)
			{
				List<string> unignoredPath = new List<string>();
				foreach (string path in paths)
				{
					if (!holder.IsIgnored(path))
					{
						unignoredPath.Add(path);
					}
				}
				return unignoredPath.ToArray();
			}
		}

        /// <summary>
        /// Returns true if at least one non-null path was queued. Example: UpdatePaths(null, "a")
        /// queues "a" and returns true, while UpdatePaths(null) returns false. Each path takes the
        /// lock separately, so a running Process may take only some of them.
        /// </summary>
        public bool UpdatePaths(params string[] paths)
        {
            bool result = false;
            foreach (string path in paths)
            {
                if (null != path)
                {
                    lock (queueLock)
                    {
                        queue.Add(path);
                    }
                    result = true;
                }
            }
            return result;
        }

        public bool UpdateWorkingCopy(bool fullRefresh)
        {
            // A full refresh swaps in an empty StatusHolder and raises the flag, so the next pass
            // reloads the whole copy from the queued root.
            if (fullRefresh)
            {
                lock (locker)
                {
                    holder = new StatusHolder(wcRoot);
                    needFullRefresh = true;
                }
            }
            return UpdatePaths(wcRoot);
        }

        public int GetLocksCount(string path)
		{
			lock (locker)
			{
				// Returns -1 when not connected, which no real lock count can be.
				return null != holder ? holder.GetIntegralLocksCount(path) : -1;
			}
		}

		public int GetWCLocksCount()
		{
			return GetLocksCount(wcRoot);
		}

        /// <summary>
        /// The caller must already hold locker and pass the current holder.
        /// </summary>
        private RawStatus LoadRawStatus(IStatusHolder lockedHolder, string path, bool loadStatusFromDisk)
        {
            if (loadStatusFromDisk)
            {
                return LoadStatusFromDisk(path);
            }
            NodeStatus localNodeStatus = lockedHolder.GetStatus(path);
            return localNodeStatus.RawStatus;
        }

        /// <summary>
        /// Decision order: Added or Deleted gives false; Replaced without a copy gives true; any
        /// other uncopied item gives false; a copied item gives true unless the holder has a
        /// deleted item with the same copy source URL and revision. Returns false when not
        /// connected. A disk load here runs while locker is held.
        /// </summary>
        public bool HasEmptyPristineFile(string path, bool loadStatusFromDisk)
        {
            lock (locker)
            {
                if (null == holder)
                {
                    return false;
                }

                RawStatus localRawStatus = LoadRawStatus(holder, path, loadStatusFromDisk);

                if (localRawStatus.NodeStatus == ManagedSVN.WcStatusKind.Added)
                {
                    return false;
                }

                if (localRawStatus.NodeStatus == ManagedSVN.WcStatusKind.Deleted)
                {
                    return false;
                }

                if (localRawStatus.NodeStatus == ManagedSVN.WcStatusKind.Replaced && !localRawStatus.Copied)
                {
                    return true;
                }

                if (!localRawStatus.Copied)
                {
                    return false;
                }

                if (holder.ContainsDeletedItem(localRawStatus.CopiedFromURL, localRawStatus.CopiedFromRev))
                {
                    return false;
                }
                return true;
            }
        }

        public NodeStatus GetStatus(string path)
		{
			lock (locker)
			{
				return null != holder ? holder.GetStatus(path) : NodeStatus.UnknownStatus;
			}
		}

        public PriveLix.Core.RawStatus GetActualStatus(string path)
        {
            PriveLix.Core.RawStatus result = PriveLix.Core.RawStatus.UnknownStatus;
            // The cache is used only when no pass is running and nothing relevant is queued;
            // otherwise status is read from disk, and the cache is used again only if that read
            // throws.
            bool bIsStatusHolderActual = IsStatusHolderActual();
            if (bIsStatusHolderActual)
            {
                result = GetStatus(path).RawStatus;
            }
            else
            {
                try
                {
                    result = LoadStatusFromDisk(path);
                }
                catch
                {
                    result = GetStatus(path).RawStatus;
                }
            }
            return result;
        }

        private RawStatus LoadStatusFromDisk(string path)
        {
            // wcRoot is read once, so a concurrent Connect cannot change it between the null check
            // and the descendant test.
            string wcRootCopy = this.wcRoot;
            if ((wcRootCopy == null) || !FileUtils.IsPathDescendant(wcRootCopy, path))
            {
                return RawStatus.UnknownStatus;
            }

            using (ManagedSVN.Client client = new ManagedSVN.Client())
            {
                // The case-corrected path is used both to build the receiver and as the lookup
                // key, so the two match.
                string actualPath = FileNameCaseResolver.CorrectPath(path);
                // Passes false here, where LoadStatus passes true for the same argument.
                FileStatusReceiver statusReceiver = new FileStatusReceiver(client, actualPath, false);
                ManagedSVN.Status status;
                if (statusReceiver.Statuses.TryGetValue(actualPath, out status))
                {
                    EditedStatus isEdited = FireIsPathEdited(actualPath);
                    return RawStatus.Create(status, isEdited);
                }
            }

            return RawStatus.UnknownStatus; // Unknown
        }

        /// <summary>
        /// Without a subscriber the result is Unknown; otherwise the subscriber's answer is
        /// returned unchanged, on whatever thread is asking.
        /// </summary>
        private EditedStatus FireIsPathEdited(string path)
        {
            if (this.IsPathEdited == null)
            {
                return EditedStatus.Unknown;
            }
            return this.IsPathEdited(path);
        }

        private bool IsStatusHolderActual()
        {
            if (Thread.VolatileRead(ref activeProcessesCount) != 0)
            {
                return false;
            }

            string[] queueCopy;
            lock (queueLock)
            {
                // Copied without clearing, so checking the cache's freshness does not consume
                // pending work.
                queueCopy = (string[])queue.ToArray(typeof(string));
            }

            // The same filter as Process is applied, so queued paths that are outside the root or
            // ignored do not make the cache stale.
            if (this.FilterQueue(queueCopy).Length > 0)
            {
                return false;
            }

            return true;
        }

        public NodeStatus GetWCStatus()
		{
			return GetStatus(wcRoot);
		}

		public IEnumerable<PathRawStatus> GetPendingChanges()
		{
			lock (locker)
			{
				// Returns an empty list rather than null when disconnected.
				return null != holder ? holder.GetPendingChanges() : new List<PathRawStatus>();
			}
		}

		StatusRoot[] LoadStatus(params string[] paths)
		{
			List<StatusRoot> statusRoots = new List<StatusRoot>(paths.Length);

			// One client serves every root and is disposed at the end. A root whose load throws is
			// logged and skipped while the others continue, and roots with no entries are left
			// out, so the result may be shorter than the input.
			using (ManagedSVN.Client client = new ManagedSVN.Client())
			{
				foreach (string p in paths)
				{
					try
					{
						string path = FileNameCaseResolver.CorrectPath(p);
						Dictionary<string, ManagedSVN.Status> statuses = GetStatusesUnderRoot(path, client);
						if (statuses.Count > 0)
						{
							statusRoots.Add(new StatusRoot(path, StatusesHashtableToRecursiveStatusArray(path, statuses)));
						}
					}
					catch (Exception ex)
					{
						Log.ReportException(ex);
					}
				}
			}

			return statusRoots.ToArray();
		}

		StatusRoot.RecursiveStatus[] StatusesHashtableToRecursiveStatusArray(string rootPath,
			Dictionary<string, ManagedSVN.Status> statuses)
		{
			List<StatusRoot.RecursiveStatus> recursiveStatuses = new List<StatusRoot.RecursiveStatus>(statuses.Count);

			foreach (KeyValuePair<string, ManagedSVN.Status> statusPair in statuses)
			{
                string fullPath = statusPair.Key;
				// The root prefix and one leading backslash are cut off. Example: root C:\wc\src
				// and key C:\wc\src\a\b.cs give a\b.cs, and the root itself gives an empty string.
				// Every key must begin with rootPath.
				string relativePath = fullPath.Remove(0, rootPath.Length);
				if (relativePath.Length > 0 && relativePath[0] == System.IO.Path.DirectorySeparatorChar)
				{
					relativePath = relativePath.Remove(0, 1);
				}

                ManagedSVN.Status status = statusPair.Value;
                // The edited state is asked for with the full path, not the relative one.
                EditedStatus isEdited = FireIsPathEdited(fullPath);
				recursiveStatuses.Add(new StatusRoot.RecursiveStatus(relativePath, PriveLix.Core.RawStatus.Create(status, isEdited)));
			}
			return recursiveStatuses.ToArray();
		}

		Dictionary<string, ManagedSVN.Status> GetStatusesUnderRoot(string path, ManagedSVN.Client client)
		{
            FileStatusReceiver statusReceiver = new FileStatusReceiver(client, path, true);
			return statusReceiver.Statuses;
		}
	}
}

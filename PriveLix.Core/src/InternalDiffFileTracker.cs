/*
 * Records the last changed revision of each file shown in an opened comparison window that exists
 * on disk and can be diffed, then later re-reads those revisions and asks the diff controller to
 * refresh each window whose revision moved. StartTracking must run before StopTracking, since it
 * creates the map that StopTracking walks. Each pass shares one Client, and a failure on one file
 * is logged without stopping the others.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ManagedSVN;

using PriveLix.Utils;

namespace PriveLix.Core
{
    public class InternalDiffFileTracker
    {
        private readonly IInternalDiffController internalDiffController;
        private readonly IInternalDiffCommandExecutor internalDiffCommandExecutor;
        /// <summary>
        /// Null until StartTracking runs. Each start replaces it, so only the paths from the latest
        /// start are compared.
        /// </summary>
        private IDictionary<String, int> pathsAndTheirRevisions;

        public InternalDiffFileTracker(IInternalDiffController internalDiffController, IInternalDiffCommandExecutor internalDiffCommandExecutor)
        {
            this.internalDiffController = internalDiffController;
            this.internalDiffCommandExecutor = internalDiffCommandExecutor;
        }

        public void StartTracking()
        {
            this.pathsAndTheirRevisions = new Dictionary<String, int>();
            var filePaths = this.internalDiffController.GetPathsForOpenedDiffWindows();

            using (var client = new Client())
            {
                foreach (var filePath in filePaths)
                {
                    this.SafelyStartFileTracking(filePath, client);
                }
            }
        }

        public void StopTracking()
        {
            using (var client = new Client())
            {
                foreach (var filePath in this.pathsAndTheirRevisions.Keys)
                {
                    this.SafelyStopFileTracking(filePath, client);
                }
            }
        }

        private void SafelyStartFileTracking(String filePath, Client client)
        {
            try
            {
                if (this.CanReflectDocumentChanges(filePath))
                {
                    // Indexer assignment, so a path listed twice keeps its latest revision instead
                    // of throwing.
                    this.pathsAndTheirRevisions[filePath] = client.GetLastChangedRevision(filePath);
                }
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
            }
        }

        private void SafelyStopFileTracking(String filePath, Client client)
        {
            try
            {
                // Rechecked at stop, so a file that was deleted or can no longer be diffed in the
                // meantime is skipped rather than refreshed.
                if (this.CanReflectDocumentChanges(filePath))
                {
                    int lastChangedRevision = client.GetLastChangedRevision(filePath);
                    // The key is always present because the loop walks this map's own keys. For
                    // example, a stored 12 and a current 15 trigger a refresh.
                    if (lastChangedRevision != this.pathsAndTheirRevisions[filePath])
                    {
                        this.internalDiffController.ReflectDocumentChanges(filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
            }
        }

        private bool CanReflectDocumentChanges(String filePath)
        {
            return File.Exists(filePath) && this.internalDiffCommandExecutor.IsDiffAvailable(filePath);
        }
    }
}

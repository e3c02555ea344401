/*
 * Maintains quick-diff markers for editor text buffers of SVN-versioned files and records whether
 * each disk file counts as edited. InvalidateBuffer queues a buffer; Process later drains the
 * queue, rebuilds markers through MarkerBuilder with a fresh SVN client, and stores them in the
 * marker holder. It then sets the edited flag from whether any marker exists. Readers call
 * GetActualMarkers or GetMarkers, and incremental edits go through IncrementalUpdateBuffer. The
 * queue, the marker holder and the edited-status holder are each guarded by their own lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ManagedSVN;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class QuickDiffUpdater: IQuickDiffUpdater
    {
        private readonly IEditedStatusHolder    editedHolder;
        private readonly IMarkerHolder          markerHolder = new MarkerHolder();
        private readonly IStatusProvider        statusProvider;
        private readonly IBufferContentProvider bufferContentProvider;
        private readonly IFileContentProvider   fileContentProvider;
        /// <summary>
        /// Used as a set of pending buffers: only keys matter and values are null, so a buffer
        /// queued twice is still rebuilt once.
        /// </summary>
        private readonly Hashtable              queue = Hashtable.Synchronized(new Hashtable());

        public QuickDiffUpdater(IBufferContentProvider bufferContentProvider, IFileContentProvider fileContentProvider,
                                IEditedStatusHolder editedHolder, IStatusProvider statusProvider)
        {
            this.bufferContentProvider = bufferContentProvider;
            this.fileContentProvider   = fileContentProvider;
            this.editedHolder          = editedHolder;
            this.statusProvider        = statusProvider;
        }

        #region IQuickDiffUpdater Members

        public void Cleanup(ITextBuffer textBuffer)
        {
            lock (queue.SyncRoot)
                queue.Remove(textBuffer);
            lock (markerHolder)
                markerHolder.CleanupMarkers(textBuffer, false);

            string path = null;
            // The path is read under the buffer's read lock, and only disk-backed buffers have
            // edited status to clear.
            using (ILockedTextBuffer lockBuffer = textBuffer.GetReadLock())
            {
                if (lockBuffer.IsDiskFile())
                    path = lockBuffer.GetDocumentPath();
            }
            if (path != null)
            {
                lock (editedHolder)
                    editedHolder.Cleanup(path);
            }
        }

        public void InvalidateBuffer(ITextBuffer textBuffer)
        {
            lock (queue.SyncRoot)
                queue[textBuffer] = null;
        }

        public bool IncrementalUpdateBuffer(ITextBuffer textBuffer, int startLine, int stopLine)
        {
            using (ILockedTextBuffer lockBuffer = textBuffer.GetReadLock())
            {
                string path = lockBuffer.GetDocumentPath();
                RawStatus pathStatus = statusProvider.GetActualStatus(path);
                // Unversioned paths are left alone and return false. For versioned ones the file
                // is flagged edited before the incremental marker update, whose result is
                // returned. The buffer's read lock stays held across both holder locks.
                if (QuickDiffPathStatusHelper.IsPathVersioned(pathStatus))
                {
                    lock (editedHolder)
                        editedHolder.MarkAsEdited(path, true);
                    lock (markerHolder)
                        return markerHolder.UpdateIncrementalMarkers(textBuffer, startLine, stopLine);
                }
            }

            return false;
        }

        public Marker[] GetActualMarkers(ITextBuffer textBuffer)
        {
            bool queued;
            lock (queue.SyncRoot)
                queued = queue.ContainsKey(textBuffer);
            // A queued buffer has stale stored markers, so fresh ones are built on the spot; they
            // are returned but not stored, which is left to Process.
            if (queued)
                return BuildMarkers(textBuffer);
            else
                return GetMarkers(textBuffer);
        }

        public ITextBuffer[] Process()
        {
            ITextBuffer[] buffers;
            // The queue is snapshotted and cleared under its lock, so markers are built outside it
            // and buffers invalidated during the build are queued again for the next Process call.
            lock (queue.SyncRoot)
            {
                buffers = new ITextBuffer[queue.Keys.Count];
                queue.Keys.CopyTo(buffers, 0);
                queue.Clear();
            }

            List<ITextBuffer> refreshed = new List<ITextBuffer>(buffers.Length);

            foreach (ITextBuffer buffer in buffers)
            {
                try
                {
                    Marker[] markers = BuildMarkers(buffer);

                    lock (markerHolder)
                    {
                        markerHolder.UpdateMarkers(buffer, markers);
                        markerHolder.CleanupMarkers(buffer, true);
                        refreshed.Add(buffer);
                    }
                       
                    string     path = null;
                    using (ILockedTextBuffer lockBuffer = buffer.GetReadLock())
                    {
                        if (lockBuffer.IsDiskFile())
                            path = lockBuffer.GetDocumentPath();
                    }
                    if (path != null)
                    {
                        // Example: a buffer whose rebuild yields no markers marks its file as not
                        // edited; one or more markers mark it edited.
                        bool edited = markers.Length > 0;
                        lock (editedHolder)
                            editedHolder.MarkAsEdited(path, edited);
                    }
                }
                catch (Exception ex)
                {
                    // A failing buffer is logged and skipped while the rest are still processed,
                    // though a buffer added to refreshed before the failure stays in the result.
                    Utils.Log.ReportException(ex);
                }
            }

            return refreshed.ToArray();
        }

        private Marker[] BuildMarkers(ITextBuffer textBuffer)
        {
            using (ManagedSVN.Client client = new ManagedSVN.Client())
            {
                return MarkerBuilder.BuildMarkers(textBuffer, fileContentProvider, bufferContentProvider,
                                                  statusProvider, client);
            }
        }

        public Marker[] GetMarkers(ITextBuffer textBuffer)
        {
            lock (markerHolder)
                return markerHolder.GetMarkers(textBuffer);
        }

        public Marker[] GetIncrementalMarkers(ITextBuffer textBuffer)
        {
            lock (markerHolder)
                return markerHolder.GetIncrementalMarkers(textBuffer);
        }

        public EditedStatus IsFileEdited(string path)
        {
            lock (editedHolder)
                return editedHolder.IsFileEdited(path);
        }

        #endregion
    }
}

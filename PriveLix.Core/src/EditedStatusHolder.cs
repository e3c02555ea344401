/*
 * Tracks an edited state for each file from two flags, keyed by path without regard to case, and
 * raises EditedStatusChanged when that derived state changes. Entries are created on first use;
 * each change compares the state before and after and fires only on a difference.
 */
using System;
using System.Collections.Generic;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public class EditedStatusHolder : IEditedStatusHolder, IEditedStatusProvider
    {
        internal class FileStatus
        {
            public bool Dirty = false;
            /// <summary>
            /// Edited starts true, so a new path that is only marked dirty reports Edited until
            /// MarkAsEdited(path, false) is called.
            /// </summary>
            public bool Edited = true;

            public EditedStatus GetEditedStatus()
            {
                if (Dirty)
                {
                    return (Edited) ? EditedStatus.Edited : EditedStatus.NotEdited;
                }
                else
                {
                    return EditedStatus.Unknown;
                }
            }
        }

        Dictionary<string, FileStatus> editedFiles = new Dictionary<string, FileStatus>(StringComparer.InvariantCultureIgnoreCase);

        public EditedStatusHolder()
        {
        }

        private FileStatus GetFileStatus(string path)
        {
            FileStatus fileStatus;
            // Looking a path up creates its entry, so even calls that change nothing visible add
            // to the dictionary.
            if (editedFiles.TryGetValue(path, out fileStatus))
            {
                return fileStatus;
            }

            fileStatus = new FileStatus();
            editedFiles.Add(path, fileStatus);

            return fileStatus;
        }

        /// <summary>
        /// Example: MarkAsDirty(path, false) on a new path creates an entry, but the state stays
        /// Unknown, so no event fires.
        /// </summary>
        public void MarkAsDirty(string path, bool dirty)
        {
            EditedStatus oldStatus = IsFileEdited(path);
            FileStatus fileStatus = GetFileStatus(path);
            fileStatus.Dirty = dirty;

            if (oldStatus != IsFileEdited(path))
            {
                FireEditStatusChanged(path);
            }
        }

        public void MarkAsEdited(string path, bool edited)
        {
            EditedStatus oldStatus = IsFileEdited(path);
            FileStatus fileStatus = GetFileStatus(path);
            fileStatus.Edited = edited;

            if (oldStatus != IsFileEdited(path))
            {
                FireEditStatusChanged(path);
            }
        }

        public void MarkAsEdited(string path, bool? edited)
        {
            if (edited.HasValue)
                MarkAsEdited(path, edited.Value);
            else
                Cleanup(path);
        }

        /// <summary>
        /// Removing an entry makes the state Unknown; an event fires only if it was Edited or
        /// NotEdited before.
        /// </summary>
        public void Cleanup(string path)
        {
            EditedStatus oldStatus = IsFileEdited(path);
            bool fileIsInCache = editedFiles.ContainsKey(path);
            if (fileIsInCache)
            {
                editedFiles.Remove(path);
            }

            if (oldStatus != IsFileEdited(path))
            {
                FireEditStatusChanged(path);
            }
        }

        /// <summary>
        /// Clears every entry without raising any event.
        /// </summary>
        public void CleanupAll()
        {
            editedFiles.Clear();
        }

        public event EditedStatusChangedEventHandler EditedStatusChanged;

        public EditedStatus IsFileEdited(string path)
        {
            FileStatus fileStatus;
            if (editedFiles.TryGetValue(path, out fileStatus))
            {
                return fileStatus.GetEditedStatus();
            }
            return EditedStatus.Unknown;
        }

        /// <summary>
        /// Callers that change the holder lock it (QuickDiffUpdater), so the status updater's thread
        /// reads under the same lock.
        /// </summary>
        public EditedStatus GetEditedStatus(string path)
        {
            lock (this)
                return IsFileEdited(path);
        }

        /// <summary>
        /// An exception from a handler is logged and not rethrown, so the mark that triggered it
        /// still takes effect.
        /// </summary>
        private void FireEditStatusChanged(string path)
        {
            if (EditedStatusChanged != null)
            {
                try
                {
                    EditedStatusChanged(new string[] { path });
                }
                catch (Exception ex)
                {
                    Log.ReportException(ex);
                }
            }
        }

    }
}

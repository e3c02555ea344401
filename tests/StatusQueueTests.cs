/*
 * Tests the newer status updater at two levels. StatusUpdaterQueue should merge duplicate paths,
 * let a peek leave the queue intact, and empty it only on dequeue. MultiRootStatusHolder should
 * assign each path to its deepest root and roll one edited file up into the colors of its root and
 * of the whole set. Status trees are fed by hand through BeginUpdateFull and
 * BeginUpdateEditedStatuses, each committed into a shared set of changed paths, so no repository
 * or worker is needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ManagedSVN;
using PriveLix.Core;
using Xunit;

namespace PriveLix.Tests
{
    // The rules of the newer, multi-root status updater (StatusUpdaterQueue.cs): the queue it drains on each pass, and the
    // status trees of the working-copy roots it keeps (MultiRootStatusHolder).
    public class StatusQueueTests
    {
        /// <summary>
        /// Reports a path as Edited exactly when it is in Edited, compared ignoring case; every
        /// other path is NotEdited.
        /// </summary>
        private class EditedFiles : IEditedStatusProvider
        {
            public readonly HashSet<string> Edited = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            public EditedStatus GetEditedStatus(string path)
            {
                return Edited.Contains(path) ? EditedStatus.Edited : EditedStatus.NotEdited;
            }
        }

        /// <summary>
        /// Builds a clean entry at revision 1, with Normal node and text status and Unknown edited
        /// status, relative to whichever root receives it.
        /// </summary>
        private static RecursiveStatus Normal(string relativePath, SvnNodeKind kind)
        {
            var raw = new RawStatus(kind, WcStatusKind.Normal, WcStatusKind.Normal, WcStatusKind.None, 1, null, false, false, null, -1, EditedStatus.Unknown);
            return new RecursiveStatus(relativePath, raw, EditedStatus.Unknown);
        }

        [Fact]
        public void Queue_keeps_a_path_once_and_only_a_dequeue_empties_it()
        {
            var queue = new StatusUpdaterQueue();
            queue.EnqueuePathToUpdateStatus("a");
            queue.EnqueuePathToUpdateStatus("b");
            // Enqueuing "a" a second time adds no second entry.
            queue.EnqueuePathToUpdateStatus("a");
            queue.EnqueuePathToUpdateEditedStatus("c");

            // PeekAll leaves the queue as it was, so the DequeueAll below still sees the same
            // paths; the order is not fixed, hence OrderBy.
            var peeked = queue.PeekAll();
            Assert.Equal(new[] { "a", "b" }, peeked.PathsToUpdateStatus.OrderBy(p => p));
            Assert.Equal(new[] { "c" }, peeked.PathsToUpdateEditedStatus);

            var taken = queue.DequeueAll();
            Assert.Equal(new[] { "a", "b" }, taken.PathsToUpdateStatus.OrderBy(p => p));
            Assert.Equal(new[] { "c" }, taken.PathsToUpdateEditedStatus);

            // After a dequeue, both lists come back empty.
            var next = queue.DequeueAll();
            Assert.Empty(next.PathsToUpdateStatus);
            Assert.Empty(next.PathsToUpdateEditedStatus);
        }

        [Fact]
        public void Holder_gives_a_path_to_the_deepest_root_and_an_edited_file_turns_its_root_yellow()
        {
            string root = Path.Combine(Path.GetTempPath(), "multiroot");
            string nested = Path.Combine(root, "lib");
            string file = Path.Combine(nested, "x.cs");
            var holder = new MultiRootStatusHolder(new WcRootSet(new WcRootSet.WcRoot(root, () => null), new[] { new WcRootSet.WcRoot(nested, () => null) }));

            // x.cs lies under both roots; the nested lib root takes it, and the relative path is
            // measured from lib.
            var resolved = holder.TryResolvePath(file);
            Assert.Equal(nested, resolved.Root.RootPath);
            Assert.Equal("x.cs", resolved.RelativePath);
            Assert.Null(holder.TryResolvePath(Path.Combine(Path.GetTempPath(), "elsewhere", "y.cs")));

            var changed = new HashSet<string>();
            // Roots[0] is the primary root. Both roots get full trees of Normal entries only, so
            // the overall color is Green.
            holder.Roots[0].BeginUpdateFull(new[] { Normal("", SvnNodeKind.Dir), Normal("a.cs", SvnNodeKind.File) }).Commit(changed);
            resolved.Root.BeginUpdateFull(new[] { Normal("", SvnNodeKind.Dir), Normal("x.cs", SvnNodeKind.File) }).Commit(changed);
            Assert.Equal(VisualStatus.Green, holder.GetIntegralStatus());

            var editedFiles = new EditedFiles();
            editedFiles.Edited.Add(file);
            changed.Clear();
            // Only the nested root re-reads edited statuses, and its commit reports x.cs as
            // changed.
            resolved.Root.BeginUpdateEditedStatuses(editedFiles).Commit(changed);

            Assert.Contains(file, changed);
            Assert.Equal(VisualStatus.Yellow, holder.GetStatus(file).IntegralStatus);
            // Yellow rises to the overall status, while a file under the other root stays Green.
            Assert.Equal(VisualStatus.Green, holder.GetStatus(Path.Combine(root, "a.cs")).IntegralStatus);
            Assert.Equal(VisualStatus.Yellow, holder.GetIntegralStatus());
            var pending = holder.GetPendingChanges();
            // Pending changes are grouped per root: the primary root has none, and the nested root
            // lists only the edited file.
            Assert.Empty(pending.Single(r => r.Path == root).Changes);
            Assert.Equal(new[] { file }, pending.Single(r => r.Path == nested).Changes.Select(c => c.FullPath));
        }
    }
}

/*
 * Turns working-copy notifications into one-line log text and builds the banner lines that open
 * each command's output. GetMessage maps each NotifyAction to a line of the form "path : verb"
 * through MakeNotifyText or MakeErrorText, with paths shown relative to basePath. The instance
 * keeps a stack of externals that are being updated, so a completion line can tell an external
 * from the main update. Reset empties that stack so that a new operation starts with no pending
 * externals.
 */
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;

using System.IO;
using Microsoft.Win32;
using PriveLix;
using ManagedSVN;

namespace PriveLix.Core
{
    public class NotifyMessageBuilder
    {
        #region Private Variables

        /// <summary>
        /// Paths of externals whose update has started but not yet completed. UpdateExternal pushes
        /// a path and UpdateCompleted pops one, so a non-zero count means the completion belongs to
        /// an external.
        /// </summary>
        readonly private Stack externalsStack;

        #endregion Private Variables

        #region Construction

        public NotifyMessageBuilder()
        {
            externalsStack = new Stack();
        }

        #endregion Construction

        /// <summary>
        /// Wraps the caption in dashes and adds two CRLF pairs, so "Update started" gives "------
        /// Update started ------ " followed by a blank line.
        /// </summary>
        protected static string GetCommandStartHeader( string caption )
        {
            return string.Format( "------ {0} ------ \r\n\r\n", caption );
        }

        #region Command string

        public string GetSwitchStart( string url )
        {
            return GetCommandStartHeader(string.Format("Switch started: URL: {0}", url));
        }

        public string GetRevertStart()
        {
            return GetCommandStartHeader( string.Format("Revert started" ));
        }

        public string GetUpdateStart()
        {
            return GetCommandStartHeader("Update started");
        }

        public string GetCleanupStart()
        {
            return GetCommandStartHeader("Cleanup started");
        }

        public string GetQuickCommitStart()
        {
            return GetCommandStartHeader("Commit started");
        }

        #endregion Command string

        #region Formatters

        /// <summary>
        /// Falls back to "." when FileUtils returns an empty relative path, so the path field of a
        /// line is never blank.
        /// </summary>
        public static string GetRelativePath(string relativeTo, string path)
        {
            string relative = PriveLix.Utils.FileUtils.GetRelativePath(relativeTo, path);
            if (relative.Length == 0) return ".";
            return relative;
        }

        /// <summary>
        /// Counts below 1024 are shown in bytes. Larger counts are divided by 1024 with integer
        /// division, so 1536 gives "1 kilobytes" and 1023 gives "1023 bytes".
        /// </summary>
        public static string GetTransferredMessage(long value)
        {
            if (value < 1024) return string.Format("{0} bytes", value);
            return string.Format("{0} kilobytes", value / 1024);
        }

        public static string GetResolveConflictErrorMessage(string basePath, string path, string error)
        {
            return MakeErrorText("failed to resolve", basePath, path, error);
        }

        #endregion Formatters

        #region Notifications

        public void Reset()
        {
            externalsStack.Clear();
        }

        /// <summary>
        /// Each handled action returns at once. Cases that break, and actions not listed, reach the
        /// empty string at the end, which stands for a notification with nothing to report.
        /// </summary>
        public string GetMessage(string basePath, WcNotify notify)
        {
            switch (notify.action)
            {
                case NotifyAction.CommitModified:
                    return MakeNotifyText("modified", basePath, notify.path);
                case NotifyAction.CommitAdded:
                    return MakeNotifyText("added", basePath, notify.path);
                case NotifyAction.CommitDeleted:
                    return MakeNotifyText("deleted", basePath, notify.path);
                case NotifyAction.CommitReplaced:
                    return MakeNotifyText("replaced", basePath, notify.path);
                case NotifyAction.UpdateAdd:
                    return MakeNotifyText("added", basePath, notify.path);
                case NotifyAction.UpdateDelete:
                    return MakeNotifyText("deleted", basePath, notify.path);
                case NotifyAction.UpdateUpdate:
                    // Do not report directories that were not modified
                    if (InoperativeDirUpdate(notify))
                        break;

                    // A file reports its content state first. The property state is tried, with
                    // the prefix "properties", only when that gives nothing or the node is not a
                    // file. For example, a file with content Unchanged and properties Changed
                    // yields "properties updated". With neither changed, the case breaks and the
                    // result is empty.
                    string update = null;
                    if (notify.Kind == SvnNodeKind.File)
                        update = FormatNotifyState(notify.ContentState);
                    if (update == null)
                    {
                        update = FormatNotifyState(notify.PropState);
                        if (update != null)
                            update = string.Format("properties {0}", update);
                    }
                    if (update != null)
                        return MakeNotifyText(update, basePath, notify.path);
                    break;
                case NotifyAction.UpdateExternal:
                    // The push comes before the message so that the matching UpdateCompleted finds
                    // a non-empty stack.
                    externalsStack.Push(notify.path);
                    return GetUpdateExternalMessage(basePath, notify.path);
                case NotifyAction.UpdateStarted:
                    return GetUpdateStartedMessage(notify.path);
                case NotifyAction.Skip:
                    return MakeNotifyText("skipped", basePath, notify.path);
                case NotifyAction.UpdateCompleted:
                    // An empty stack means the main update finished, so no path is printed.
                    // Otherwise one external is popped and the path is named, e.g. "Completed lib
                    // at revision 42.".
                    if (externalsStack.Count == 0)
                        return string.Format("Completed at revision {0}.", notify.Revision);

                    externalsStack.Pop();
                    return string.Format("Completed {0} at revision {1}.", GetRelativePath(basePath, notify.path), notify.Revision);
                case NotifyAction.Restore:
                    return MakeNotifyText("restored", basePath, notify.path);
                case NotifyAction.Unlocked:
                    return MakeNotifyText("unlocked", basePath, notify.path);
                case NotifyAction.FailedUnlock:
                    return MakeErrorText("failed to unlock", basePath, notify.path, notify.error);
                case NotifyAction.Locked:
                    return MakeNotifyText("locked", basePath, notify.path);
                case NotifyAction.FailedLock:
                    return MakeErrorText("failed to get lock", basePath, notify.path, notify.error);
                case NotifyAction.Revert:
                    return MakeNotifyText("reverted", basePath, notify.path);
                case NotifyAction.FailedRevert:
                    return MakeErrorText("failed to revert", basePath, notify.path, notify.error);
                case NotifyAction.NotifyExists:
                    return MakeNotifyText("exists", basePath, notify.path);
                case NotifyAction.UpgradedPath:
                    return MakeNotifyText("upgraded", basePath, notify.path);
            }
            return string.Empty;
        }

        // The same notification as PriveLix.Subversion reports it (its enums are ManagedSVN's).
        public string GetMessage(string basePath, PriveLix.Subversion.WcNotify notify)
        {
            // Copies the fields into a ManagedSVN WcNotify, casting the revision to int, and
            // reuses the switch above, so both overloads share one externals stack.
            return GetMessage(basePath, new WcNotify
            {
                path = notify.Path,
                action = notify.Action,
                Kind = notify.Kind,
                error = notify.ErrorMessage,
                ContentState = notify.ContentState,
                PropState = notify.PropState,
                Revision = (int)notify.Revision
            });
        }

        /// <summary>
        /// Virtual so that subclasses can reword it. Unlike the other lines, the path is shown as
        /// given, not relative to basePath.
        /// </summary>
        protected virtual string GetUpdateStartedMessage(string path)
        {
            return string.Format("Updating '{0}'...", path);
        }

        protected virtual string GetUpdateExternalMessage(string basePath, string path)
        {
            return string.Format("Update external : {0}", GetRelativePath(basePath, path));
        }

        private static string MakeNotifyText(string action, string basePath, string path)
        {
            return string.Format("{0} : {1}", GetRelativePath(basePath, path), action);
        }

        /// <summary>
        /// Same layout as MakeNotifyText with the error text added after a period, e.g. "a.cs :
        /// failed to unlock." followed by the error.
        /// </summary>
        private static string MakeErrorText(string action, string basePath, string path, string error)
        {
            return string.Format("{0} : {1}. {2}", GetRelativePath(basePath, path), action, error);
        }

        /// <summary>
        /// True for a directory whose property state shows no change (Inapplicable, Unknown or
        /// Unchanged). UpdateUpdate skips such directories so that untouched folders stay out of
        /// the log.
        /// </summary>
        private static bool InoperativeDirUpdate(WcNotify notify)
        {
            return notify.Kind == SvnNodeKind.Dir
                && (notify.PropState == NotifyState.Inapplicable
                || notify.PropState == NotifyState.Unknown
                || notify.PropState == NotifyState.Unchanged);
        }

        /// <summary>
        /// Any state other than Conflicted, Changed or Merged gives null, which GetMessage reads as
        /// nothing to report.
        /// </summary>
        private static string FormatNotifyState(NotifyState state)
        {
            switch (state)
            {
                case NotifyState.Conflicted:
                    return "conflicted";
                case NotifyState.Changed:
                    return "updated";
                case NotifyState.Merged:
                    return "merged";
            }

            return null;
        }

        #endregion Notifications



    }
}

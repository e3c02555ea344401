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

        readonly private Stack externalsStack;

        #endregion Private Variables

        #region Construction

        public NotifyMessageBuilder()
        {
            externalsStack = new Stack();
        }

        #endregion Construction

        static string GetCommandStartHeader( string caption )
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

        #endregion Command string

        #region Formatters

        public static string GetRelativePath(string relativeTo, string path)
        {
            string relative = PriveLix.Utils.FileUtils.GetRelativePath(relativeTo, path);
            if (relative.Length == 0) return ".";
            return relative;
        }

        public static string GetTransferedMessage(long value)
        {
            if (value < 1024) return string.Format("{0} bytes", value);
            return string.Format("{0} kilobytes", value / 1024);
        }

        #endregion Formatters

        #region Notifications

        public void Reset()
        {
            externalsStack.Clear();
        }

        public string GetMessage(string basePath, WcNotify notify)
        {
            switch (notify.action)
            {
                case NotifyAction.commit_modified:
                    return MakeNotifyText("modified", basePath, notify.path);
                case NotifyAction.commit_added:
                    return MakeNotifyText("added", basePath, notify.path);
                case NotifyAction.commit_deleted:
                    return MakeNotifyText("deleted", basePath, notify.path);
                case NotifyAction.commit_replaced:
                    return MakeNotifyText("replaced", basePath, notify.path);
                case NotifyAction.update_add:
                    return MakeNotifyText("added", basePath, notify.path);
                case NotifyAction.update_delete:
                    return MakeNotifyText("deleted", basePath, notify.path);
                case NotifyAction.update_update:
                    // Do not report directories that were not modified
                    if (InoperativeDirUpdate(notify))
                        break;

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
                case NotifyAction.update_external:
                    externalsStack.Push(notify.path);
                    return string.Format("Update external : {0}", GetRelativePath(basePath, notify.path));
                case NotifyAction.skip:
                    return MakeNotifyText("skipped", basePath, notify.path);
                case NotifyAction.update_completed:
                    if (externalsStack.Count == 0)
                        return string.Format("Completed at revision {0}.", notify.Revision);

                    externalsStack.Pop();
                    return string.Format("Completed {0} at revision {1}.", GetRelativePath(basePath, notify.path), notify.Revision);
                case NotifyAction.restore:
                    return MakeNotifyText("restored", basePath, notify.path);
                case NotifyAction.unlocked:
                    return MakeNotifyText("unlocked", basePath, notify.path);
                case NotifyAction.failed_unlock:
                    return MakeErrorText("failed to unlock", basePath, notify.path, notify.error);
                case NotifyAction.locked:
                    return MakeNotifyText("locked", basePath, notify.path);
                case NotifyAction.failed_lock:
                    return MakeErrorText("failed to get lock", basePath, notify.path, notify.error);
                case NotifyAction.revert:
                    return MakeNotifyText("reverted", basePath, notify.path);
                case NotifyAction.failed_revert:
                    return MakeErrorText("failed to revert", basePath, notify.path, notify.error);
                case NotifyAction.exists:
                    return MakeNotifyText("exists", basePath, notify.path);
                case NotifyAction.upgraded_path:
                    return MakeNotifyText("upgraded", basePath, notify.path);
            }
            return string.Empty;
        }

        private static string MakeNotifyText(string action, string basePath, string path)
        {
            return string.Format("{0} : {1}", GetRelativePath(basePath, path), action);
        }

        private static string MakeErrorText(string action, string basePath, string path, string error)
        {
            return string.Format("{0} : {1}. {2}", GetRelativePath(basePath, path), action, error);
        }

        private static bool InoperativeDirUpdate(WcNotify notify)
        {
            return notify.Kind == SvnNodeKind.Directory
                && (notify.PropState == NotifyState.inapplicable
                || notify.PropState == NotifyState.unknown
                || notify.PropState == NotifyState.unchanged);
        }

        private static string FormatNotifyState(NotifyState state)
        {
            switch (state)
            {
                case NotifyState.conflicted:
                    return "conflicted";
                case NotifyState.changed:
                    return "updated";
                case NotifyState.merged:
                    return "merged";
            }

            return null;
        }

        #endregion Notifications



    }
}

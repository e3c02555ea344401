/*
 * Watches a working-copy root and all its subdirectories and turns file system events into
 * PathsChanged notifications carrying the affected paths. Nothing is reported until Connect runs.
 * Calling Connect again drops the old watcher first, and Disconnect stops the watcher and releases
 * it. Changes and creations report the item itself, while deletions and renames report the
 * containing directories.
 */
using System;
using System.IO;

using PriveLix.Utils;

namespace PriveLix.Core {
    public class FileSystemNotifier : IFileSystemNotifier {

        FileSystemWatcher watcher = null;

        public bool IsConnected() { return (watcher != null); }

        public void Connect(string wcroot) {

            if (watcher != null)
                Disconnect();

            watcher = new FileSystemWatcher(wcroot);
            watcher.Changed += OnChanged;
            watcher.Created += OnCreated;
            watcher.Deleted += OnDeleted;
            watcher.Renamed += OnRenamed;

            watcher.IncludeSubdirectories = true;
            watcher.EnableRaisingEvents = true;

        }

        public void Disconnect() {
            if (watcher != null) {
                // Raising is stopped before disposal and the field is cleared, so IsConnected
                // turns false and a later Connect starts fresh.
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
                watcher = null;
            }
        }

        public event PathsChangedDelegate PathsChanged;

        void FireOnPathChanged(params string[] paths) {
            if (PathsChanged != null)
                PathsChanged(paths);
        }

        void ReportUnhandledException(Exception ex) {
            Log.ReportException(ex);
        }

        void OnChanged(object sender, FileSystemEventArgs e) {
            // An exception thrown by a PathsChanged subscriber is logged here instead of escaping
            // onto the watcher's callback thread; each of the other handlers does the same.
            try {
                FireOnPathChanged(e.FullPath);
            }
            catch (Exception ex) { ReportUnhandledException(ex); }
        }

        void OnCreated(object sender, FileSystemEventArgs e) {
            try {
                FireOnPathChanged(e.FullPath);
            }
            catch (Exception ex) { ReportUnhandledException(ex); }
        }

        void OnDeleted(object sender, FileSystemEventArgs e) {
            try {
                // A deletion reports the parent directory, not the removed path itself.
                FireOnPathChanged(Path.GetDirectoryName(e.FullPath));
            }
            catch (Exception ex) { ReportUnhandledException(ex); }
        }

        void OnRenamed(object sender, RenamedEventArgs e) {
            try {
                // A rename reports the parent directories of both the new and the old name, and
                // the delegate gets both paths even when they are equal.
                FireOnPathChanged(Path.GetDirectoryName(e.FullPath), Path.GetDirectoryName(e.OldFullPath));
            }
            catch (Exception ex) { ReportUnhandledException(ex); }
        }

    }
}

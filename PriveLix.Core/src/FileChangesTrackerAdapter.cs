/*
 * Keeps Visual Studio in step with files changed on disk around an operation. StartTracking hands
 * the documents open in Visual Studio to a FileChangesTracker, and StopTracking collects the
 * tracker's changed files. These are sorted into solution or project files, modified documents and
 * deleted documents; deleted ones are closed, then either the whole solution or only the modified
 * documents are reloaded, and solutionWasClosed reports whether a solution reload returned false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using PriveLix.VS.Interface;
using PriveLix.Utils;

namespace PriveLix.Core
{
    internal class FileChangesTrackerAdapter : IDisposable
    {
        private readonly IVisualStudio visualStudio;
        private readonly FileChangesTracker tracker;

        public FileChangesTrackerAdapter(IVisualStudio visualStudio)
        {
            this.tracker = new FileChangesTracker();
            this.visualStudio = visualStudio;
        }

        public void Dispose()
        {
        }

        public void StartTracking()
        {
            String[] documents = this.visualStudio.GetRunningFileDocuments();

            // A null list from Visual Studio leaves the tracker with nothing new to remember.
            if (documents != null)
                this.tracker.RememberFiles(documents);
        }

        public void StopTracking(out Boolean solutionWasClosed)
        {
            // Stays false when nothing changed, because no reload happens then.
            solutionWasClosed = false;
            IDictionary changedFiles = this.tracker.GetChangedFiles();

            if (changedFiles.Count > 0)
            {
                Exception exception = null;
                try
                {
                    this.visualStudio.SetStatusText("PriveLix is reloading solution and project files that were changed...", false);
                    this.ReloadFiles(changedFiles, out solutionWasClosed);
                }
                catch (Exception e)
                {
                    exception = e;
                }
                finally
                {
                    // Passes StopTrackingFinally, which clears the status text, together with any
                    // exception caught from the reload, to SafeFinallyExecutor.Finally.
                    SafeFinallyExecutor.Finally(new MethodInvoker(this.StopTrackingFinally), exception);
                }
            }
        }

        private void StopTrackingFinally()
        {
            this.visualStudio.SetStatusText(string.Empty, false);
        }

        private void ReloadFiles(IDictionary changedFiles, out Boolean solutionWasClosed)
        {
            string solutionFilePath = visualStudio.GetSolutionFileName();

            // Used only as a case-insensitive set of open project paths; the stored values are all
            // null.
            CaseInsensitiveHashtable openedProjectFiles = new CaseInsensitiveHashtable();
            foreach (String openedProjectFilePath in this.visualStudio.GetOpenProjectsFileNames())
                openedProjectFiles[openedProjectFilePath] = null;

            Boolean solutionOrProjectChanged = false;
            List<String> changedDocuments = new List<String>();
            List<String> deletedDocuments = new List<String>();
            foreach (DictionaryEntry entry in changedFiles)
            {
                string path = (String)entry.Key;
                FileUtils.FileChangeType fileChangeType = (FileUtils.FileChangeType)entry.Value;

                // Order matters: a path matching the solution or an open project counts as a
                // structural change whatever its change type, even a deletion; only other paths
                // are split by type, and change types besides modification and deletion are
                // ignored.
                if (solutionFilePath != null && FileUtils.ArePathsEqual(path, solutionFilePath))
                    solutionOrProjectChanged = true;
                else if (openedProjectFiles.ContainsKey(path))
                    solutionOrProjectChanged = true;
                else if (fileChangeType == FileUtils.FileChangeType.Modification)
                    changedDocuments.Add(path);
                else if (fileChangeType == FileUtils.FileChangeType.Deletion)
                    deletedDocuments.Add(path);
            }

            // Runs before either reload branch, so deleted documents are closed even when the
            // whole solution is reloaded.
            this.visualStudio.CloseDocuments(deletedDocuments.ToArray());

            if (solutionOrProjectChanged)
            {
                // A false result from ReloadSolution is reported as the solution having been
                // closed; for example a modified solution file plus a deleted source file closes
                // that file, then reloads the solution.
                solutionWasClosed = !this.visualStudio.ReloadSolution();
                return;
            }

            // When the modified documents cannot be reloaded, the whole solution is reloaded
            // instead.
            if (this.visualStudio.ReloadDocuments(changedDocuments.ToArray()) == false)
                solutionWasClosed = !this.visualStudio.ReloadSolution();
            else
                solutionWasClosed = false;
        }
    }
}

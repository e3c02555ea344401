/*
 * Runs one internal diff window comparing a working file with its pristine base. The constructor
 * writes the base into a fresh temp file, uses the working file itself or a new empty temp file
 * when it does not exist, opens the window and records which temp files it owns. Window events
 * drive the rest: DiffChanged either applies a view state that was requested before the diff was
 * ready or ends a base-file reload, and Closed deletes the owned temp files and raises
 * ControllerFinished. Navigation and view-state calls check IsDiffInitialized first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ManagedSVN;

using PriveLix.VS.Interface;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public delegate void DiffControllerFinishedDelegate(DiffWindowController controller);

    public sealed class DiffWindowController
    {
        public string LogicalPath
        {
            get
            {
                return this.logicalPath;
            }
        }

        /// <summary>
        /// Raised once the window closes and the temp files have been deleted.
        /// </summary>
        public event DiffControllerFinishedDelegate ControllerFinished;

        /// <summary>
        /// Always holds the base temp file, plus the working-side file only when that one was
        /// created as a temp.
        /// </summary>
        private readonly List<String> filesToDelete = new List<String>();
        private readonly IStatusProvider statusProvider;
        private readonly IDiffWindow window;
        private readonly string logicalPath;
        private readonly string leftViewPath;

        /// <summary>
        /// These fields store the first SetViewState request made before the diff is initialized,
        /// until DiffChanged applies it.
        /// </summary>
        private bool isViewStateCopyingPostponed;
        private int postponedFirstVisibleLine;
        private int postponedLastVisibleLine;
        private TextPosition postponedCaretPosition;

        /// <summary>
        /// True from the start of a suppressed reload until the next DiffChanged that is not
        /// consumed by a postponed view state.
        /// </summary>
        private bool isReloadingBaseFile;

        /// <summary>
        /// statusProvider and logicalPath are assigned before GetBaseFilePath runs, because
        /// PrepareBaseFile reads both.
        /// </summary>
        public DiffWindowController(String logicalPath, IStatusProvider statusProvider,
            IInternalDiffService internalDiffService) {
            this.statusProvider = statusProvider;
            this.logicalPath = logicalPath;
            this.leftViewPath = GetBaseFilePath();
            bool isTemp;
            string rightViewPath = GetWorkingFilePath(this.LogicalPath, out isTemp);

            this.filesToDelete.Add(this.leftViewPath);
            if (isTemp) {
                this.filesToDelete.Add(rightViewPath);
            }

            this.window = internalDiffService.OpenDiffWindow(this.leftViewPath, rightViewPath,
                InternalDiffPrompts.DiffCaption(LogicalPath), InternalDiffPrompts.DiffTooltip(LogicalPath), isTemp);

            // Subscribed after the window opens, and both handlers are removed in OnWindowClosed.
            this.window.DiffChanged += this.OnWindowDiffChanged;
            this.window.Closed += this.OnWindowClosed;
        }

        public void ActivateWindow() {
            this.window.Activate();
        }

        public IWindowFrame GetWindowFrame() {
            return this.window.GetWindowFrame();
        }

        /// <summary>
        /// On the suppressed path, isReloadingBaseFile stays true after success, so a later
        /// DiffChanged unsuppresses synchronization. On failure it is reset right away and the
        /// exception is rethrown.
        /// </summary>
        public void UpdateAndReloadBaseFile(IVisualStudio visualStudio) {
            // In VS2010 with TFS 2010, the ReloadDocuments(...) function is broken.
            // As a workaround, close the diff window before the file reload and open it again later.

            if (visualStudio.HasBrokenDiffReload) {
                this.window.SuppressViewSynchronization();

                this.isReloadingBaseFile = true;

                try {
                    // Replace the base file to close the diff window.
                    FileUtils.MakeEmptyFile(this.leftViewPath);
                    visualStudio.ReloadDocuments(new[] { this.leftViewPath });

                    // Fill the base file with real content and reopen the diff window.
                    this.PrepareBaseFile(this.LogicalPath, this.leftViewPath);
                    visualStudio.ReloadDocuments(new[] { this.leftViewPath });
                }
                catch {
                    this.isReloadingBaseFile = false;
                    this.window.UnsuppressViewSynchronization();

                    throw;
                }
            }
            else {
                this.PrepareBaseFile(this.LogicalPath, this.leftViewPath);
                visualStudio.ReloadDocuments(new[] { this.leftViewPath });
            }
        }

        /// <summary>
        /// Only the first early request is kept. Later calls before initialization are ignored, so
        /// the earliest position wins.
        /// </summary>
        public void SetViewState(int firstVisibleLine, int lastVisibleLine, TextPosition caretPosition) {
            if (this.window.IsDiffInitialized) {
                this.window.SetViewState(firstVisibleLine, lastVisibleLine, caretPosition);
            }
            else {
                if (!this.isViewStateCopyingPostponed) {
                    this.isViewStateCopyingPostponed = true;

                    this.postponedFirstVisibleLine = firstVisibleLine;
                    this.postponedLastVisibleLine = lastVisibleLine;
                    this.postponedCaretPosition = caretPosition;
                }
            }
        }

        /// <summary>
        /// Before the diff is initialized this returns true without moving.
        /// </summary>
        public bool GoToNextDifference() {
            if (!this.window.IsDiffInitialized) {
                return true;
            }

            return this.window.GoToNextDifference();
        }

        public bool GoToPreviousDifference() {
            if (!this.window.IsDiffInitialized) {
                return true;
            }

            return this.window.GoToPreviousDifference();
        }

        /// <summary>
        /// Each deletion failure is logged and skipped. The list is cleared afterwards, so a
        /// repeated call attempts nothing.
        /// </summary>
        void DeleteTempFiles() {
            foreach (String tempFile in this.filesToDelete) {
                try {
                    File.Delete(tempFile);
                }
                catch (Exception e) {
                    Log.ReportException(e);
                }
            }

            this.filesToDelete.Clear();
        }

        /// <summary>
        /// Handlers are removed first, so this runs once per window even if Closed fires again.
        /// </summary>
        void OnWindowClosed(IDiffWindow diffWindow) {
            this.window.Closed -= this.OnWindowClosed;
            this.window.DiffChanged -= this.OnWindowDiffChanged;

            this.DeleteTempFiles();

            if (this.ControllerFinished != null) {
                this.ControllerFinished(this);
            }
        }

        /// <summary>
        /// A pending view state takes precedence. If a reload is also in progress,
        /// isReloadingBaseFile stays true and is handled by the following DiffChanged.
        /// </summary>
        void OnWindowDiffChanged(IDiffWindow diffWindow) {
            if (this.isViewStateCopyingPostponed && this.window.IsDiffInitialized) {
                this.isViewStateCopyingPostponed = false;
                try {
                    this.window.SetViewState(this.postponedFirstVisibleLine, this.postponedLastVisibleLine, this.postponedCaretPosition);
                }
                catch (Exception e) {
                    Log.ReportException(e);
                }
                this.postponedFirstVisibleLine = 0;
                this.postponedLastVisibleLine = 0;
                this.postponedCaretPosition = null;
            }
            else if (this.isReloadingBaseFile) {
                // Swap of base content was finished, re-enable view synchornization.
                this.isReloadingBaseFile = false;
                try {
                    this.window.UnsuppressViewSynchronization();
                }
                catch (Exception e) {
                    Log.ReportException(e);
                }

            }
        }

        /// <summary>
        /// The temp name keeps the working file's extension, so for example "Form1.cs" gives a
        /// random 32-hex-digit name ending in ".cs".
        /// </summary>
        private string GetBaseFilePath() {
            string extension = Path.GetExtension(this.LogicalPath);

            string tempFile = GetTempFileName(extension);
            this.PrepareBaseFile(this.LogicalPath, tempFile);

            return tempFile;
        }

        /// <summary>
        /// When the working file is missing, a new empty temp file is returned and isTemp is true,
        /// so the caller adds it to the deletion list.
        /// </summary>
        private static string GetWorkingFilePath(string logicalPath, out bool isTemp) {
            if (File.Exists(logicalPath)) {
                isTemp = false;
                return logicalPath;
            }

            isTemp = true;
            string extension = Path.GetExtension(logicalPath);
            string tempFile = GetTempFileName(extension);
            return tempFile;
        }

        /// <summary>
        /// Creates base file for the specified path.
        /// </summary>
        /// <param name="filePath">The working file path.</param>
        /// <param name="outputPath">The base file path where file should be written.</param>
        private void PrepareBaseFile(String filePath, String outputPath) {
            // A pristine file reported as empty is written as an empty file, and no SVN client is
            // created.
            if (this.statusProvider.HasEmptyPristineFile(filePath, true)) {
                FileUtils.MakeEmptyFile(outputPath);
                return;
            }

            using (Client client = new Client()) {
                client.PrepareBaseFile(filePath, outputPath);
            }
        }

        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens. FileMode.CreateNew creates the file
        /// at once and throws if the name already exists.
        /// </summary>
        private static String GetTempFileName(String extension) {
            string fileName = Guid.NewGuid().ToString("N") + extension;
            string path = Path.Combine(Path.GetTempPath(), fileName);

            using (Stream stream = File.Open(path, FileMode.CreateNew)) {
            }

            return path;
        }
    }
}

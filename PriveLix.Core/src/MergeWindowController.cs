/*
 * Runs one interactive text-conflict merge for a single file. The constructor asks the model for
 * the conflict, copies the theirs, mine and base versions into new temp files, creates an empty
 * merged file and opens a merge window over those copies. When the window closes, an accepted
 * merge is written back through the model while file reload is disabled and the document is
 * reloaded; then listeners get ControllerFinished and all four temp files are deleted. The temp
 * paths are the state that setup and cleanup share.
 */
using System;
using System.IO;
using ManagedSVN;
using PriveLix.VS.Interface;
using PriveLix.Utils;

namespace PriveLix.Core

{
    /// <summary>
    /// Implements logic of merge window: opens window, handles resolving, etc.
    /// </summary>
    public class MergeWindowController
    {
        #region Fields

        private readonly IInternalMergeModel model;
        private readonly IMessageBoxExecutor messageBox;
        private readonly IVisualStudio visualStudio;
        /// <summary>
        /// Path of the conflicted file; it names the temp files, the window caption and the merged
        /// label, and it is the key passed to the model when resolving.
        /// </summary>
        private readonly string logicalPath;
        private IMergeWindow window;

        private string theirsTempPath;
        private string mineTempPath;
        private string baseTempPath;
        private string mergedTempPath;

        #endregion Fields

        #region Properties
        public string LogicalPath
        {
            get
            {
                return logicalPath;
            }
        }
        #endregion Properties

        #region Events
        /// <summary>
        /// Event - controller is finished
        /// Controller fires this event to notify anyone attached to it, that he finished 
        /// </summary>
        public event MergeControllerFinishedDelegate ControllerFinished;
        #endregion Events

        #region Public methods
        public void ActivateWindow()
        {
            window.Activate();
        }

        public void CloseWindow()
        {
            window.Close();
        }
        #endregion Public methods

        #region Constructors

        public MergeWindowController(string logicalPath,
            IInternalMergeService internalMergeService,
            IInternalMergeModel model,
            IMessageBoxExecutor messageBox,
            IVisualStudio visualStudio)
        {
            this.model = model;
            this.messageBox = messageBox;
            this.logicalPath = logicalPath;
            this.visualStudio = visualStudio;

            TextConflictInformation info = model.GetTextConflictInformation(logicalPath);

            // The temp files must exist before the window opens, because the window parameters
            // point at them.
            CreateTempFiles(info);

            CreateMergeWindow(info, internalMergeService);
        }
        #endregion Constructors

        #region Private methods

        private MergeWindowParams CreateWindowParams(TextConflictInformation info)
        {
            MergeWindowParams par = new MergeWindowParams();
            par.TheirsPath = theirsTempPath;
            par.MinePath = mineTempPath;
            par.BasePath = baseTempPath;
            par.MergedPath = mergedTempPath;

            // With RepoRelPath "src/a.cs" and Rev 42 the label reads "^/src/a.cs (r42)"; a missing
            // version gives "^/ (r)" rather than an exception.
            par.TheirsLabel = String.Format("^/{0} (r{1})", info.TheirsVersion?.RepoRelPath, info.TheirsVersion?.Rev);
            par.MineLabel = String.Format("^/{0} (working)", info.MineRepoRelPath);
            par.BaseLabel = String.Format("^/{0} (r{1})", info.BaseVersion?.RepoRelPath, info.BaseVersion?.Rev);
            par.MergedLabel = Path.GetFileName(logicalPath);

            return par;
        }

        private void CreateMergeWindow(TextConflictInformation info, IInternalMergeService mergeService)
        {
            MergeWindowParams par = CreateWindowParams(info);
            window = mergeService.OpenMergeWindow(par);
            window.Closed += new MergeWindowClosedDelegate(OnWindowClosed);
            window.SetCaption(InternalMergePrompts.MergeCaption(logicalPath));
        }

        private void CreateTempFiles(TextConflictInformation info)
        {
            theirsTempPath = GetTempFileName(logicalPath);
            mineTempPath = GetTempFileName(logicalPath);
            baseTempPath = GetTempFileName(logicalPath);
            mergedTempPath = GetTempFileName(logicalPath);

            File.Copy(info.TheirsPath, theirsTempPath);
            File.Copy(info.MinePath, mineTempPath);
            File.Copy(info.BasePath, baseTempPath);

            // The merged file starts out empty; CreateNew throws if the path already exists.
            using (File.Open(mergedTempPath, FileMode.CreateNew))
            {
            }
        }

        private static string GetTempFileName(string logicalPath)
        {
            // Important! Temporary folder name should not contain'-' symbol 
            // otherwise IMergeWindow.SetCaption doesn't work properly
            string name = String.Format("Merge_{0:N}_{1}", Guid.NewGuid(), Path.GetFileName(logicalPath));

            // The N format writes the GUID as 32 hex digits with no hyphens, so Foo.cs gets a name
            // like Merge_<32 hex digits>_Foo.cs in the user's temp folder.
            return Path.Combine(Path.GetTempPath(), name);
        }

        private void OnWindowClosed(IMergeWindow mergeWindow, bool mergeAccepted)
        {
            // The handler is detached first, so it runs at most once per window.
            window.Closed -= new MergeWindowClosedDelegate(OnWindowClosed);

            if (mergeAccepted)
            {
                try
                {
                    // Resolving and reloading happen inside the scope returned by
                    // DisableFileReload, which is disposed even if resolving throws.
                    using (visualStudio.DisableFileReload())
                    {
                        model.ResolveTextConflict(logicalPath, mergedTempPath);

                        visualStudio.ReloadDocuments(new[] { logicalPath });
                    }
                }
                catch (Exception ex)
                {
                    // Resolve errors are shown to the user and not rethrown, so the finished event
                    // and the temp cleanup below still run.
                    string message = ExceptionMessageRetriever.GetMessage(ex);
                    messageBox.ShowError(message);
                }
            }

            if (ControllerFinished != null)
            {
                ControllerFinished(this);
            }

            // Cleanup comes last, so an accepted merged file has already been passed to the model.
            DeleteTempFiles();
        }

        /// <summary>
        /// Delete failures are logged and not thrown, so one locked file does not stop the others
        /// from being removed.
        /// </summary>
        private static void SafelyDeleteFile(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        private void DeleteTempFiles()
        {
            SafelyDeleteFile(theirsTempPath);
            SafelyDeleteFile(mineTempPath);
            SafelyDeleteFile(baseTempPath);
            SafelyDeleteFile(mergedTempPath);
        }

        #endregion Private methods
    }
}

/*
 * Backs the get-solution wizard page: it holds the repository URL and the working copy name and
 * location, derives the working copy root from the name and location, and checks out the
 * repository there. Edits go through SetRepositoryUrl and SetWorkingCopy, which clear the cached
 * results of CheckRepositoryUrlAsync and ValidateWcRoot so those checks run again after a change.
 * ApplyToModelAsync then runs the checkout on a worker thread with the shared SvnClient, reports
 * item paths and transferred totals to the status view model and the output window, and collects
 * the solution files under the new root into Result. Dispose releases that client.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PriveLix.Subversion;
using PriveLix.Utils;
using static PriveLix.Utils.Win32;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class GetSolutionContentViewModel : ObservableObject, IGetSolutionContentViewModel, IDisposable
    {
        private readonly CommandContext context;
        private readonly string[] repositoryUrlList;
        private string repositoryUrl;
        /// <summary>
        /// True once CheckRepositoryUrlAsync has accepted the current URL; SetRepositoryUrl clears
        /// it when the URL changes.
        /// </summary>
        private bool checkedRepositoryUrl;
        private string solutionName;
        /// <summary>
        /// True when the user typed the name; BrowseLocation only replaces the name while this is
        /// false.
        /// </summary>
        private bool solutionNameModified;
        private string solutionLocation;
        private string wcRoot;
        /// <summary>
        /// Only a shape check (non-empty name and location, both rooted paths); ValidateWcRoot does
        /// the checks that touch the disk.
        /// </summary>
        private bool wellFormedWcRoot;
        /// <summary>
        /// Caches a passed ValidateWcRoot; SetWorkingCopy overwrites it with its validated argument
        /// on every call.
        /// </summary>
        private bool validatedWcRoot;
        private bool wcStorePristine;

        private readonly SvnClient client;

        public string[] RepositoryUrlList
        {
            get { return repositoryUrlList; }
        }

        public string RepositoryUrl
        {
            get { return GetRepositoryUrl(); }
            set { SetRepositoryUrl(value); }
        }

        public string SolutionName
        {
            get { return solutionName; }
            // Typing a name marks it as user-chosen, so a later folder pick keeps it.
            set { SetWorkingCopy(value, solutionLocation, true, false); }
        }

        public string SolutionLocation
        {
            get { return solutionLocation; }
            // Passing false here does not clear the name flag, because SetWorkingCopy only writes
            // that flag when the name itself changes.
            set { SetWorkingCopy(solutionName, value, false, false); }
        }

        public string WcRoot
        {
            get { return wcRoot; }
        }

        public bool WellFormedWcRoot
        {
            get { return wellFormedWcRoot; }
        }

        public bool WcStorePristine
        {
            get { return wcStorePristine; }
            set { SetProperty(ref wcStorePristine, value); }
        }

        public string RepositoryUrlLink
        {
            get { return "https://help.example/go/1071"; }
        }

        public string WorkingCopyLocationLink
        {
            get { return "https://help.example/go/1072"; }
        }

        public string WorkingCopySettingsLink
        {
            get { return "https://help.example/go/1073"; }
        }

        public GetSolutionResult Result { get; private set; }

        /// <summary>
        /// The name, location and URL must not be null: MakeWcRoot and IsWellFormedWcRoot trim the
        /// first two at once, and the URL methods trim the URL.
        /// </summary>
        public GetSolutionContentViewModel(CommandContext context, string[] repositoryUrlList, string repositoryUrl,
            string solutionName, string solutionLocation, bool wcStorePristine)
        {
            this.context = context;
            this.repositoryUrlList = repositoryUrlList;
            this.repositoryUrl = repositoryUrl;
            checkedRepositoryUrl = false;
            this.solutionName = solutionName;
            solutionNameModified = false;
            this.solutionLocation = solutionLocation;
            wcRoot = MakeWcRoot(solutionName, solutionLocation);
            wellFormedWcRoot = IsWellFormedWcRoot(solutionName, solutionLocation, wcRoot);
            validatedWcRoot = false;
            this.wcStorePristine = wcStorePristine;

            client = new SvnClient();

            Result = null;
        }

        public void Dispose()
        {
            client.Dispose();
        }

        public async Task CheckRepositoryUrlAsync(IOperationStatusViewModel viewModel)
        {
            viewModel.SetProgressMessage("Checking repository URL...");

            // A URL that was already accepted is not checked again, though the progress message is
            // still set.
            if (checkedRepositoryUrl)
                return;

            // The trimmed, converted URL stays local; the field keeps what the user typed.
            var repositoryUrl = this.repositoryUrl.Trim();

            if (repositoryUrl.Length == 0)
                throw new GetSolutionRepositoryURLException(GetSolutionRepositoryURLExceptionReason.EmptyURL, "The repository URL cannot be empty.");

            // A plain path is turned into a local repository URL before the repository is asked.
            if (!URL.IsURL(repositoryUrl))
                repositoryUrl = URL.MakeLocalURL(repositoryUrl);

            SvnClient.PathStatus repoPathStatus;
            try
            {
                var callbacks = PromptCredentials.CreateInteractiveSvnAuthCallbacks(context.ThreadHelper, context.UIFactory);
                using (client.WithAuthCallbacks(callbacks))
                {
                    // The auth callbacks are attached only for this call, and the check runs on a
                    // worker thread so the UI thread stays free for credential prompts.
                    repoPathStatus = await Task.Run(() => client.CheckRepoPath(repositoryUrl, viewModel.CancellationToken));
                }
            }
            catch (Exception exception)
            {
                // Cancellation surfaces as OperationCanceledException; any other failure becomes a
                // URL exception with no specific reason that carries the original message.
                if (exception.IsCanceledError())
                    throw new OperationCanceledException();

                throw new GetSolutionRepositoryURLException(GetSolutionRepositoryURLExceptionReason.None, exception.Message);
            }

            switch (repoPathStatus)
            {
                case SvnClient.PathStatus.NotFound:
                    throw new GetSolutionRepositoryURLException(GetSolutionRepositoryURLExceptionReason.NotExists, "The repository path does not exist.");
                case SvnClient.PathStatus.File:
                    throw new GetSolutionRepositoryURLException(GetSolutionRepositoryURLExceptionReason.Folder, "The repository path points to a file.");
                // Any status other than NotFound or File is accepted and cached.
                default:
                    checkedRepositoryUrl = true;
                    break;
            }
        }

        public void SetWcRoot(string newSolutionName, string newSolutionLocation, bool validated)
        {
            // Always marks the name as user-chosen; validated true lets a caller that already
            // checked the root skip ValidateWcRoot.
            SetWorkingCopy(newSolutionName, newSolutionLocation, true, validated);
        }

        public void ValidateWcRoot()
        {
            // Skipped after a successful run until SetWorkingCopy resets the flag.
            if (validatedWcRoot)
                return;

            var solutionName = this.solutionName.Trim();
            var solutionLocation = this.solutionLocation.Trim();

            if (solutionName.Length == 0)
                throw new GetSolutionWcRootException(GetSolutionWcRootExceptionReason.EmptyName, "The working copy name cannot be empty.");
            if (solutionLocation.Length == 0)
                throw new GetSolutionWcRootException(GetSolutionWcRootExceptionReason.EmptyLocation, "The working copy location cannot be empty.");

            // wcRoot is empty when the name or location held invalid path characters, and an empty
            // path is not rooted, so that case is refused here.
            if (!VerifyPath(solutionLocation) || !VerifyPath(wcRoot))
                throw new GetSolutionWcRootException(GetSolutionWcRootExceptionReason.InvalidWcRoot, "The working copy root is not a valid absolute path.");
            if (File.Exists(wcRoot))
                throw new GetSolutionWcRootException(GetSolutionWcRootExceptionReason.WcRootIsFile, "The working copy root is a file.");
            if (!Directory.Exists(solutionLocation))
                throw new GetSolutionWcRootException(GetSolutionWcRootExceptionReason.WcRootParentDoesNotExist, "The working copy root does not exist.");
            // An existing root is accepted only while it is empty; a missing root is fine because
            // GetSolution creates it.
            if (Directory.Exists(wcRoot) && !FileUtils.IsDirectoryEmpty(wcRoot))
                throw new GetSolutionWcRootException(GetSolutionWcRootExceptionReason.WcRootIsNonEmptyDirectory, "The working copy root is not empty.");

            // Reached only when no check threw, so a failed validation runs again on the next
            // call.
            validatedWcRoot = true;
        }

        public void BrowseRepository()
        {
            var targetProvider = new PathCommandTargetProvider(GetRepositoryUrl(), TargetKind.File);
            var command = new UrlRepoBrowserCommand(context, targetProvider);
            command.Exec();
        }

        public void BrowseLocation(IntPtr parentHandle)
        {
            var dialog = new FileOpenDialog(PriveLix.Utils.Win32.FOS.NOCHANGEDIR |
                                            PriveLix.Utils.Win32.FOS.PICKFOLDERS |
                                            PriveLix.Utils.Win32.FOS.FORCEFILESYSTEM |
                                            PriveLix.Utils.Win32.FOS.PATHMUSTEXIST);
            dialog.SetSelectedFolder(solutionLocation);
            // Nothing changes when the dialog is cancelled.
            if (dialog.ShowDialog(parentHandle))
            {
                // Goes through the SolutionLocation setter so the root is rebuilt and
                // notifications are raised before a name is proposed.
                SolutionLocation = dialog.GetResultFileName();
                if (!solutionNameModified)
                {
                    // For a name the user did not type, the first free numbered folder under the
                    // new location is proposed, such as 'Project1' when it is unused; a null
                    // result gives an empty name.
                    var path = FileUtils.GetNumberedPathName(solutionLocation, "Project{0}", 1000);
                    var solutionName = path != null ? FileUtils.GetRelativePath(solutionLocation, path) : "";

                    // Passing false keeps the generated name replaceable on the next folder pick.
                    SetWorkingCopy(solutionName, solutionLocation, false, false);
                }
            }
        }

        public IOperationStatusViewModel CreateApplyStatusViewModel()
        {
            return new OperationStatusViewModel("Get Solution from Subversion",
                                                true,
                                                GetSolutionPrompts.CheckoutCanceling());
        }

        public async Task ApplyToModelAsync(IOperationStatusViewModel viewModel)
        {
            // Cleared first so that a failed or cancelled run leaves Result null.
            Result = null;
            viewModel.SetProgressMessage(GetSolutionPrompts.PreparingToCheckout());
            var messageBuilder = new GetSolutionNotifyMessageBuilder();

            // Each progress value is added to this running total, so values of 500 and then 300
            // show a total of 800.
            var totalTransferred = 0L;

            // With the always-show option set, the window is activated only if visible; otherwise
            // it is not activated.
            var outputWindowActivation = context.OptionsAccessor.GetAlwaysShowCommandLogFlag()
                ? ActivateWindow.OnlyIfVisible
                : ActivateWindow.No;
            context.OutputWindow.Clear();
            context.OutputWindow.Activate(activatePane: true, activateWindow: outputWindowActivation);
            context.OutputWindow.Write(messageBuilder.GetSolutionStart(GetRepositoryUrl()));

            try
            {
                var callbacks = PromptCredentials.CreateInteractiveSvnAuthCallbacks(context.ThreadHelper, context.UIFactory);
                using (client.WithAuthCallbacks(callbacks))
                using (client.WithItemOperationCallback(notify =>
                {
                    // Item notifications arrive during the checkout; the output write switches to
                    // the main thread first, while the progress message is set before that switch.
                    context.ThreadHelper.Run(async () =>
                    {
                        var localPath = FileUtils.GetRelativePath(wcRoot, notify.Path);
                        viewModel.SetProgressMessage(localPath);

                        // The builder returns null for notifications it does not report, and those
                        // write no output line.
                        var message = messageBuilder.GetMessage(wcRoot, notify);
                        if (message != null)
                        {
                            await context.ThreadHelper.JTF.SwitchToMainThreadAsync();
                            context.OutputWindow.WriteLine(message);
                        }
                    });
                }))
                using (client.WithProgressCallback(progressDelta =>
                {
                    totalTransferred += progressDelta;
                    var totalTransferredMessage = NotifyMessageBuilder.GetTransferredMessage(totalTransferred);
                    viewModel.SetSubprogressMessage(string.Format("Transferred: {0}.", totalTransferredMessage));
                }))
                {
                    // The auth, item and progress callbacks are attached only for the checkout and
                    // are detached when the using blocks end, even on failure.
                    Result = await Task.Run(() => GetSolution(viewModel.CancellationToken));
                }
            }
            catch (Exception exception)
            {
                // Cancellation writes a note and surfaces as OperationCanceledException; other
                // errors are logged, shown in the output window and rethrown unchanged.
                if (exception.IsCanceledError())
                {
                    context.OutputWindow.Write("Get solution has been canceled.");
                    throw new OperationCanceledException();
                }

                Log.ReportException(exception);
                var message = ExceptionMessageRetriever.GetMessage(exception);

                context.OutputWindow.Write("Get solution failed: {0}", message);
                context.OutputWindow.Activate(activatePane: true, activateWindow: ActivateWindow.OnlyIfRecentlyWritten);

                throw;
            }

            // Remembered only after a successful checkout, so a failed attempt leaves the stored
            // folder as it was.
            context.OptionsAccessor.SetProjectsCheckoutDir(solutionLocation);
            context.TortoiseSvn.AddUrlToRepoHistory("", repositoryUrl);

            context.VisualStudio.SetStatusText(string.Format("Checked out working copy to '{0}'", wcRoot));
        }

        private GetSolutionResult GetSolution(CancellationToken cancellationToken)
        {
            // Runs on a worker thread; creating the root first lets the checkout fill a folder
            // that did not exist yet.
            if (!Directory.Exists(wcRoot))
                Directory.CreateDirectory(wcRoot);

            // The same wcStorePristine flag that the summary shows as stored locally or on demand
            // is passed to the checkout.
            client.Checkout(GetRepositoryUrl(), wcRoot, false, wcStorePristine, cancellationToken);

            // Solution files are gathered only after the checkout has completed.
            var solutions = FindSolutions(wcRoot);

            return new GetSolutionResult(wcRoot, solutions);
        }

        private IReadOnlyList<string> FindSolutions(string path)
        {
            var dirInfo = new DirectoryInfo(path);
            var result = new List<string>();

            CollectionSolutionFiles(dirInfo, result);

            // Depth-first walk in enumeration order; .sln, .slnf and .slnx files match without
            // regard to case.
            void CollectionSolutionFiles(DirectoryInfo curDir, List<string> solutions)
            {
                foreach (var fileSystemInfo in curDir.EnumerateFileSystemInfos())
                {
                    if (fileSystemInfo is FileInfo fileInfo)
                    {
                        if (fileInfo.Name.EndsWith(".sln", StringComparison.OrdinalIgnoreCase) ||
                            fileInfo.Name.EndsWith(".slnf", StringComparison.OrdinalIgnoreCase) ||
                            fileInfo.Name.EndsWith(".slnx", StringComparison.OrdinalIgnoreCase))
                        {
                            solutions.Add(fileInfo.FullName);
                        }
                    }
                    else if (fileSystemInfo is DirectoryInfo childDirInfo)
                    {
                        // SVN administrative folders are not searched.
                        if (!SvnClient.IsCurrentSVNAdmDir(childDirInfo.Name))
                        {
                            CollectionSolutionFiles(childDirInfo, solutions);
                        }
                    }
                }
            }
            return result;
        }

        public IEnumerable<IWizardSummaryItemViewModel> GetSummary()
        {
            return new[]
            {
                new WizardSummaryItemViewModel("Repository URL", GetRepositoryUrl()),
                new WizardSummaryItemViewModel("Working copy", wcRoot),
                new WizardSummaryItemViewModel("Pristine copies", FormatWcStorePristine())
            };
        }

        private string GetRepositoryUrl()
        {
            // Trimmed on every read, so the summary, browser and checkout never see surrounding
            // spaces.
            var url = this.repositoryUrl.Trim();

            return URL.IsURL(url) ? url : URL.MakeLocalURL(url);
        }

        private void SetRepositoryUrl(string newRepositoryUrl)
        {
            // An unchanged value keeps the cached check and raises no notification.
            if (repositoryUrl != newRepositoryUrl)
            {
                repositoryUrl = newRepositoryUrl;
                checkedRepositoryUrl = false;

                NotifyPropertyChanged("RepositoryUrl");
            }
        }

        private void SetWorkingCopy(string newSolutionName, string newSolutionLocation, bool newSolutionNameModified, bool validated)
        {
            // New values are computed before any field changes, so every comparison below is made
            // against the old state.
            var newWcRoot = MakeWcRoot(newSolutionName, newSolutionLocation);
            var newWellFormedWcRoot = IsWellFormedWcRoot(newSolutionName, newSolutionLocation, newWcRoot);

            var names = new List<string>();

            if (solutionName != newSolutionName)
            {
                solutionName = newSolutionName;
                // The flag changes only together with a changed name.
                solutionNameModified = newSolutionNameModified;
                names.Add("SolutionName");
            }
            if (solutionLocation != newSolutionLocation)
            {
                solutionLocation = newSolutionLocation;
                names.Add("SolutionLocation");
            }

            if (wcRoot != newWcRoot)
            {
                wcRoot = newWcRoot;
                names.Add("WcRoot");
            }

            if (wellFormedWcRoot != newWellFormedWcRoot)
            {
                wellFormedWcRoot = newWellFormedWcRoot;
                names.Add("WellFormedWcRoot");
            }

            // Every call clears a cached validation unless validated is true, even when nothing
            // else changed.
            validatedWcRoot = validated;

            // Notifications are raised after all fields are set, so a handler reading any property
            // sees the new state.
            foreach (var name in names)
                NotifyPropertyChanged(name);
        }

        private string FormatWcStorePristine()
        {
            return wcStorePristine
                ? "Stored locally"
                : "On demand";
        }

        private static string MakeWcRoot(string solutionName, string solutionLocation)
        {
            // For example, location ' C:\src ' and name 'Proj' give 'C:\src\Proj'; a rooted name
            // replaces the location entirely in Path.Combine.
            var name = solutionName.Trim();
            var location = solutionLocation.Trim();
            // Invalid path characters yield an empty root, which IsWellFormedWcRoot and
            // ValidateWcRoot then reject as not rooted.
            if (name.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || location.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                return string.Empty;

            var wcRoot = Path.Combine(location, name);
            return wcRoot;
        }

        /// <summary>
        /// wcRoot is expected to come from MakeWcRoot for the same name and location.
        /// </summary>
        private static bool IsWellFormedWcRoot(string solutionName, string solutionLocation, string wcRoot)
        {
            var name = solutionName.Trim();
            var location = solutionLocation.Trim();

            if (name.Length == 0)
                return false;
            if (location.Length == 0)
                return false;
            if (!VerifyPath(location) || !VerifyPath(wcRoot))
                return false;

            return true;
        }

        private static bool VerifyPath(string path)
        {
            // Any exception from IsPathRooted counts as not rooted.
            try
            {
                return Path.IsPathRooted(path);
            }
            catch
            {
                return false;
            }
        }
    }
}

/*
 * Backs a dialog that checks out a Subversion repository into a new folder and then lists the
 * solution files found there. Changing the solution name or location recomputes WcRoot as location
 * plus name and revalidates, so Validated tracks whether the dialog may proceed. GetSolutionAsync
 * checks its inputs and asks the user about a missing or non-empty target. It then runs the
 * checkout on a worker thread while a modal status view shows progress fed by the client's
 * ItemOperation and Progress events. Authentication callbacks from the client are answered by
 * dialogs on the main thread, and Dispose unhooks the client events and releases the client.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using PriveLix.VS.Interface;
using PriveLix.Utils;

using ManagedSVN;

namespace PriveLix.Core
{
    public class GetSolutionViewModel : ViewModelBase, IGetSolutionViewModel
    {
        /// <summary>
        /// Returns the array passed to the constructor itself, so callers share it.
        /// </summary>
        public string[] RepositoryUrlList
        {
            get { return this.repositoryUrlList; }
        }

        public string RepositoryUrl
        {
            get { return this.repositoryUrl; }
            // Unlike name and location, a URL change neither updates WcRoot nor revalidates.
            set { this.SetProperty(ref this.repositoryUrl, value); }
        }

        public string SolutionName
        {
            get { return this.solutionName; }
            // Setting through the property marks the name as user-edited, which stops
            // BrowseLocation from replacing it with a generated name.
            set { SetSolutionName(value, true); }
        }

        /// <summary>
        /// Applies a new name and records whether the user typed it; an unchanged name does
        /// nothing, not even a notification. The change event fires before WcRoot is recomputed, so
        /// SolutionName listeners still see the old WcRoot.
        /// </summary>
        private void SetSolutionName(string newSolutionName, bool newSolutionNameModified)
        {
            if (this.solutionName != newSolutionName)
            {
                this.solutionName = newSolutionName;
                this.solutionNameModified = newSolutionNameModified;

                NotifyPropertyChanged("SolutionName");

                UpdateWcRoot();
                Validate();
            }
        }

        public string SolutionLocation
        {
            get { return this.solutionLocation; }

            set
            {
                // SetProperty returns false for an equal value, so WcRoot and validation are
                // recomputed only on real changes.
                if (SetProperty(ref this.solutionLocation, value))
                {
                    UpdateWcRoot();
                    Validate();
                }
            }
        }

        /// <summary>
        /// Derived value set only by UpdateWcRoot: location "C:\Src " and name " App" trim and
        /// combine to "C:\Src\App".
        /// </summary>
        public string WcRoot
        {
            get { return this.wcRoot; }

            private set { SetProperty(ref this.wcRoot, value); }
        }

        public string GetStartedLink
        {
            get { return "https://www.product-help.example/go/1034"; }
        }

        public bool Validated
        {
            get { return this.validated; }
            private set { this.SetProperty(ref this.validated, value); }
        }

        /// <summary>
        /// Null until a checkout finishes; GetSolutionAsync clears it at the start and sets it from
        /// the awaited task, which yields null when a non-Subversion error was logged and
        /// swallowed.
        /// </summary>
        public GetSolutionResult Result { get; private set; }

        #region Private fields and ctor

        private readonly CommandContext context;
        private readonly string[] repositoryUrlList;
        private string repositoryUrl;
        private string solutionName;
        private string solutionLocation;
        /// <summary>
        /// Starts empty rather than null because GetSolutionAsync reads its Length; the constructor
        /// recomputes it at once.
        /// </summary>
        private string wcRoot = "";

        private readonly Client client;
        /// <summary>
        /// Replaced before each checkout by ResetCancellationToken and null until the first run;
        /// Cancel and the client event handlers read it.
        /// </summary>
        private CancellationTokenSource canceler;
        private OperationStatusViewModel statusViewModel;
        /// <summary>
        /// Highest progress value reported in the current run, reset to zero before each checkout.
        /// </summary>
        private long lastTransferred;
        private IOperationStatusView statusView;
        private bool validated;
        /// <summary>
        /// True once the user has typed the name; false while the name is a constructor value or a
        /// generated default that BrowseLocation may overwrite.
        /// </summary>
        private bool solutionNameModified;

        /// <summary>
        /// Name and location must be non-null, since UpdateWcRoot and Validate trim them straight
        /// away; the client handlers hooked here are unhooked in Dispose.
        /// </summary>
        public GetSolutionViewModel(CommandContext context, string[] repositoryUrlList, string repositoryUrl, string solutionName, string solutionLocation)
        {
            this.context = context;

            this.repositoryUrlList = repositoryUrlList;
            this.repositoryUrl = repositoryUrl;
            this.solutionName = solutionName;
            this.solutionLocation = solutionLocation;

            this.client = new Client();
            this.client.AuthSSLServerTrust += OnAuthSSLServerTrust;
            this.client.SimpleAuth += OnSimpleAuth;
            this.client.ItemOperation += OnItemOperation;
            this.client.Progress += OnProgress;
            this.canceler = null;
            this.statusViewModel = null;
            this.statusView = null;
            this.Result = null;

            UpdateWcRoot();
            Validate();
        }
        #endregion

        /// <summary>
        /// Disposes the last cancellation source if a run created one, then unhooks the client
        /// handlers before disposing the client.
        /// </summary>
        public void Dispose()
        {
            this.canceler?.Dispose();

            this.client.Progress -= OnProgress;
            this.client.ItemOperation -= OnItemOperation;
            this.client.SimpleAuth -= OnSimpleAuth;
            this.client.AuthSSLServerTrust -= OnAuthSSLServerTrust;
            this.client.Dispose();
        }

        public void BrowseRepository()
        {
            // A path that is not a URL is turned into a local repository URL first by
            // GetRepositoryUrl.
            var target = new PathCommandTargetProvider(GetRepositoryUrl(), TargetKind.File);
            var command = new UrlRepoBrowserCommand(this.context, target);
            command.Exec();
        }

        public void BrowseLocation(IntPtr parentHandle)
        {
            // Folder picker that requires an existing file-system path and leaves the process
            // working directory unchanged.
            var dialog = new FileOpenDialog(Win32.FOS.FOS_NOCHANGEDIR | Win32.FOS.FOS_PICKFOLDERS | Win32.FOS.FOS_FORCEFILESYSTEM | Win32.FOS.FOS_PATHMUSTEXIST);
            dialog.SetSelectedFolder(this.solutionLocation);

            if (dialog.ShowDialog(parentHandle))
            {
                SolutionLocation = dialog.GetResultFileName();

                // While the name is still a default, proposes a numbered "Project" folder under
                // the new location via GetNumberedPathName, stored relative to the location; a
                // null path gives an empty name, and passing false keeps the name marked as
                // generated.
                if (!this.solutionNameModified)
                {
                    var newSolutionPath = FileUtils.GetNumberedPathName(this.solutionLocation, "Project{0}", 1000);
                    var newSolutionName = newSolutionPath != null ? FileUtils.GetRelativePath(this.solutionLocation, newSolutionPath) : "";
                    SetSolutionName(newSolutionName, false);
                }
            }
        }

        /// <summary>
        /// Checks run in order and each failure throws GetSolutionException with its reason: blank
        /// URL, empty WcRoot, WcRoot naming an existing file. After that the user must answer Yes
        /// to continue when the location folder is missing or the target folder is not empty.
        /// </summary>
        public async Task GetSolutionAsync()
        {
            this.Result = null;

            if ((this.repositoryUrl.Trim().Length == 0))
            {
                throw new GetSolutionException(GetSolutionExceptionReason.RepositoryLocationIsNotSpecified, GetSolutionPrompts.RepoLocationIsNotSpecified());
            }

            if ((this.wcRoot.Length == 0))
            {
                throw new GetSolutionException(GetSolutionExceptionReason.WorkingCopyRootIsNotSpecified, GetSolutionPrompts.WcRootIsNotSpecified());
            }

            if ((File.Exists(this.wcRoot)))
            {
                throw new GetSolutionException(GetSolutionExceptionReason.WorkingCopyRootIsFile, GetSolutionPrompts.WcRootIsAFile());
            }

            if ((!Directory.Exists(this.solutionLocation.Trim())))
            {
                var cp = this.context.UIFactory.ShowMessageBox(GetSolutionPrompts.WcRootDoesNotExist(),
                    MessageBoxConstants.Image.Question, MessageBoxConstants.Button.YesNo);
                if ((cp != MessageBoxConstants.Result.Yes))
                {
                    throw new GetSolutionException(GetSolutionExceptionReason.WorkingCopyRootDoesNotExist,
                        GetSolutionPrompts.WcRootDoesNotExist());
                }
            }

            if (Directory.Exists(this.wcRoot) && (!FileUtils.IsDirectoryEmpty(this.wcRoot)))
            {
                var result = context.UIFactory.ShowMessageBox(GetSolutionPrompts.WcRootIsNotEmpty(),
                    MessageBoxConstants.Image.Question, MessageBoxConstants.Button.YesNo);
                if (result != MessageBoxConstants.Result.Yes)
                {
                    throw new GetSolutionException(GetSolutionExceptionReason.WorkingCopyRootIsNotEmpty,
                        GetSolutionPrompts.WcRootIsNotEmpty());
                }
            }

            this.lastTransferred = 0;
            this.statusViewModel = new OperationStatusViewModel("Get Solution from Subversion", this.Cancel);
            this.statusView = null;

            // The task starts before the status view exists; the modal view is shown only if the
            // checkout has not already finished, and RunGetSolutionAsync closes it when the work
            // ends.
            var task = RunGetSolutionAsync();
            if ((!task.IsCompleted))
            {
                this.statusView = this.context.UIFactory.CreateOperationStatusView(this.statusViewModel);
                this.statusView.ShowModal();
            }

            // Awaiting rethrows cancellation errors and SvnException from RunGetSolutionAsync; any
            // other error arrives as a null Result.
            this.Result = await task;
        }

        /// <summary>
        /// Runs GetSolution on the thread pool with a fresh cancellation token. On failure the
        /// status view is closed first; cancellation is rethrown unlogged, SvnException is logged
        /// and rethrown, and any other exception is logged and turned into a null result. Only a
        /// successful run logs success, stores the checkout folder option, records the URL in
        /// history and sets the status bar.
        /// </summary>
        private async Task<GetSolutionResult> RunGetSolutionAsync()
        {
            this.statusViewModel.ProgressMessage = GetSolutionPrompts.PreparingToCheckout();

            GetSolutionResult result;
            try
            {
                ResetCancellationToken();
                result = await Task.Run(() => GetSolution());

                if ((this.statusView != null))
                {
                    this.statusView.Close();
                }
            }
            catch (Exception ex)
            {
                if ((this.statusView != null))
                {
                    this.statusView.Close();
                }

                if ((ExceptionMessageRetriever.IsCanceledError(ex)))
                {
                    throw;
                }

                Log.ReportException(ex);

                if ((ex is SvnException))
                {
                    throw;
                }

                return null;
            }

            this.context.Logger.LogOutput(GetSolutionPrompts.Success());

            // Stores the parent location, not WcRoot, as the checkout folder option.
            this.context.OptionsAccessor.SetProjectsCheckoutDir(this.solutionLocation);

            // Keep repo URL in TSVN's history
            this.context.TortoiseSvn.AddUrlToRepoHistory("", this.repositoryUrl);

            var message = string.Format("Checked out working copy to '{0}'", this.WcRoot);
            this.context.VisualStudio.SetStatusText(message, false);

            return result;
        }

        /// <summary>
        /// Called from the status view; updates the message, then signals the token passed to the
        /// client's Checkout.
        /// </summary>
        private void Cancel()
        {
            this.statusViewModel.ProgressMessage = GetSolutionPrompts.CheckoutCanceling();
            this.canceler.Cancel();
        }

        /// <summary>
        /// Runs on a worker thread: creates the target folder if needed, checks out with the
        /// current token, then collects every .sln file beneath WcRoot.
        /// </summary>
        private GetSolutionResult GetSolution()
        {
            if ((!Directory.Exists(this.wcRoot)))
                Directory.CreateDirectory(this.wcRoot);

            this.client.Checkout(GetRepositoryUrl(), this.wcRoot, false, this.canceler.Token);

            var solutions = new List<string>();
            FindSolutions(this.wcRoot, solutions);
            return new GetSolutionResult(this.wcRoot, solutions);
        }

        /// <summary>
        /// Depth-first walk that adds a folder's .sln files, as full paths, before those of its
        /// subfolders; an exception from an unreadable folder propagates up to RunGetSolutionAsync.
        /// </summary>
        private void FindSolutions(string path, List<string> solutions)
        {
            var dir = new DirectoryInfo(path);
            var solutionFiles = dir.GetFiles("*.sln");
            foreach (var solutionFile in solutionFiles)
                solutions.Add(solutionFile.FullName);

            var subfolders = dir.GetDirectories();
            foreach (var subfolder in subfolders)
                FindSolutions(subfolder.FullName, solutions);
        }

        /// <summary>
        /// Disposes the previous run's source before creating a new one, so each checkout starts
        /// with an uncanceled token.
        /// </summary>
        private void ResetCancellationToken()
        {
            this.canceler?.Dispose();
            this.canceler = null;
            this.canceler = new CancellationTokenSource();
        }

        /// <summary>
        /// The client expects an answer synchronously, so this blocks on the async dialog flow
        /// through CompleteSynchronously.
        /// </summary>
        private SSLServerTrustCredentials OnAuthSSLServerTrust(string realm, SSLServerCertInfo certInfo, SSLServerTrustCredentials initialCreds)
        {
            return context.ThreadHelper.CompleteSynchronously(() => OnAuthSSLServerTrustAsync(realm, certInfo, initialCreds));
        }

        private SimpleCredentials OnSimpleAuth(string realm, SimpleCredentials initialCreds)
        {
            return context.ThreadHelper.CompleteSynchronously(() => OnSimpleAuthAsync(realm, initialCreds));
        }

        /// <summary>
        /// Shows the certificate dialog on the main thread; on acceptance the reported failures are
        /// kept along with the user's save choice, otherwise null is returned.
        /// </summary>
        private async Task<SSLServerTrustCredentials> OnAuthSSLServerTrustAsync(string realm, SSLServerCertInfo certInfo, SSLServerTrustCredentials initialCreds)
        {
            await context.ThreadHelper.SwitchToMainThreadAsync();

            var viewModel = new SSLServerTrustViewModel(realm, certInfo, initialCreds);
            var dialog = context.UIFactory.CreateSSLServerTrustView(viewModel);
            dialog.ShowModal();

            if (viewModel.Accepted)
            {
                return new SSLServerTrustCredentials(initialCreds.Failures, viewModel.MaySave);
            }
            return null;
        }

        /// <summary>
        /// Returns null when the user supplies no credentials, otherwise the entered user name,
        /// password and save choice.
        /// </summary>
        private async Task<SimpleCredentials> OnSimpleAuthAsync(string realm, SimpleCredentials initialCreds)
        {
            await context.ThreadHelper.SwitchToMainThreadAsync();

            var viewModel = new PromptCredentialsViewModel(realm, initialCreds);
            var dialog = context.UIFactory.CreatePromptCredentialsView(viewModel);
            dialog.ShowModal();

            if (viewModel.CredentialsProvided)
            {
                return new SimpleCredentials(viewModel.UserName, viewModel.Password, viewModel.MaySave);
            }
            return null;
        }

        /// <summary>
        /// Shows each item's path relative to WcRoot; skipped before a run starts or once cancel is
        /// requested, so the canceling message stays visible.
        /// </summary>
        private void OnItemOperation(WcNotify notify)
        {
            if ((this.statusViewModel == null) || (this.canceler.IsCancellationRequested))
                return;

            var relativePath = FileUtils.GetRelativePath(this.wcRoot, notify.path);
            this.statusViewModel.ProgressMessage = relativePath;
        }

        /// <summary>
        /// Math.Max keeps the shown value from going down: a report of 500 after 800 still shows
        /// 800.
        /// </summary>
        private void OnProgress(long progress)
        {
            if ((this.statusViewModel == null) || (this.canceler.IsCancellationRequested))
                return;

            this.lastTransferred = Math.Max(this.lastTransferred, progress);
            var message = NotifyMessageBuilder.GetTransferredMessage(this.lastTransferred);

            this.statusViewModel.SubprogressMessage = string.Format("Transferred: {0}.", message);
        }

        /// <summary>
        /// A value that is not already a URL, such as a typed folder path, is converted to a local
        /// repository URL.
        /// </summary>
        private string GetRepositoryUrl()
        {
            return URL.IsURL(this.repositoryUrl)
                ? this.repositoryUrl
                : URL.MakeLocalURL(this.repositoryUrl);
        }

        /// <summary>
        /// Path.Combine returns the second part alone when it is rooted, so a rooted solution name
        /// replaces the location.
        /// </summary>
        private void UpdateWcRoot()
        {
            WcRoot = Path.Combine(this.solutionLocation.Trim(), this.solutionName.Trim());
        }

        private void Validate()
        {
            Validated = DoValidate();
        }

        /// <summary>
        /// Valid when the location is rooted, the name is non-blank and the combined WcRoot is
        /// rooted; a relative location such as "src" fails the first check.
        /// </summary>
        private bool DoValidate()
        {
            // Verify location: path should be rooted
            if (!VerifyPath(this.solutionLocation.Trim()))
                return false;

            // Verify solution name
            if (this.solutionName.Trim().Length == 0)
                return false;

            // Verify that WC root is rooted path
            if (!VerifyPath(this.wcRoot))
                return false;

            return true;
        }

        /// <summary>
        /// Any exception from IsPathRooted, such as the one some .NET Framework versions throw for
        /// invalid path characters, counts as not rooted.
        /// </summary>
        private bool VerifyPath(string path)
        {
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

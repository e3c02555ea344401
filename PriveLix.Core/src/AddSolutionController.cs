/*
 * Runs a modal wizard that adds the open solution to a Subversion repository, either a newly
 * created one or an existing URL. Exec fills the wizard from the solution, the stored options and
 * the repository history. It then hooks the wizard and verificator events, shows the dialog,
 * unhooks them, and saves the settings only when the dialog returns OK. Moving between pages goes
 * through GetNextPage or GetPrevPage and then GoToPage, which also refreshes the buttons. Next on
 * the root and repository pages runs a check first, and the existing-repository check runs through
 * an AsyncExecutor. Reaching the Import page starts the import on a delegate's background call,
 * and threadSwitcher carries the result back to AfterImport, which shows the Finish page.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using PriveLix.Utils;
using ManagedSVN;
using PriveLix.VS.Interface;
using PriveLix.UI;

namespace PriveLix.Core
{
    /// <summary>
    /// Owns the Client it creates and shares it between the executor and the verificator; Dispose
    /// detaches the two authentication handlers and disposes that client.
    /// </summary>
    public class AddSolutionController : IDisposable
    {
        // === import related members ===
        private readonly ImportMessageLogger importMessageLogger;
        private readonly IOptionsAccessor optionsAccessor;
        private readonly CommandContext context;
        private readonly IAddSolutionWizard wizard;
        private readonly IIgnoresProvider ignoresProvider;
        private readonly IThreadSwitcher threadSwitcher;
        private readonly IWin32Window ownerWindow;
        /// <summary>
        /// Holds the log lines collected during an import; AfterImport shows them on the Finish
        /// page only when the import succeeded and at least one line arrived.
        /// </summary>
        private List<string> importLogMessages = new List<string>();
        /// <summary>
        /// Used with threadSwitcher to run AfterImport on the UI thread, carrying the exception
        /// from the import or null.
        /// </summary>
        private delegate void AfterImportDelegate(Exception e);
        /// <summary>
        /// Signature of AsyncImportProc, so it can be started with BeginInvoke and finished with
        /// EndInvoke.
        /// </summary>
        private delegate void AsyncImportProcDelegate(bool createNewRepo, string existingRepositoryURL, string newRepositoryLocation, string wcRoot, string message, string solutionFileName, string[] unexisting, ProjectInfo[] projects);
        /// <summary>
        /// Logger handed to the background import; it wraps importMessageLogger with
        /// threadSwitcher, so log calls made off the UI thread go through the thread switcher.
        /// </summary>
        private ILogger loggerProxy;
        /// <summary>
        /// True when the solution has more than one root; only then is the ValidateSolution page
        /// shown first, so only then does SetWorkingCopyRoot offer Previous.
        /// </summary>
        private bool multipleWcRoot;
        /// <summary>
        /// Set by SetupWcRootError when the chosen root or one of its parents is already versioned;
        /// while true the SetWorkingCopyRoot page gets no Next button.
        /// </summary>
        private bool fatalWcRootError;

        // === repository verification related members ===
        private AsyncExecutor existingRepoVerificationExecutor;

        private readonly Client client;
        private readonly IAddSolutionExecutor executor;
        private readonly AddSolutionVerificator verificator;

        public AddSolutionController(IOptionsAccessor optionsAccessor, CommandContext context, IAddSolutionWizard wizard, IIgnoresProvider ignoresProvider, IThreadSwitcher threadSwitcher, IWin32Window ownerWindow)
        {
            // One client serves both the executor and the verificator, so the same SSL and login
            // handlers answer for both.
            client = new Client();

            client.AuthSSLServerTrust += OnAuthSSLServerTrust;
            client.SimpleAuth += OnSimpleAuth;

            executor = new AddSolutionExecutor(ignoresProvider, client);

            verificator = new AddSolutionVerificator(client);

            this.optionsAccessor = optionsAccessor;
            this.context = context;
            this.wizard = wizard;
            this.ignoresProvider = ignoresProvider;
            this.threadSwitcher = threadSwitcher;
            this.ownerWindow = ownerWindow;

            this.importMessageLogger = new ImportMessageLogger(context.Logger);
            this.loggerProxy = new ThreadSwitchLoggerProxy(importMessageLogger, threadSwitcher);

            this.existingRepoVerificationExecutor = new AsyncExecutor(threadSwitcher);
            this.existingRepoVerificationExecutor.OnBeforeOperationStarted += OnBeforeRepoVerificationStarted;
            this.existingRepoVerificationExecutor.OnAfterOperationFinished += OnAfterRepoVerificationFinished;
        }

        #region IDisposable Members

        public void Dispose()
        {
            client.AuthSSLServerTrust -= OnAuthSSLServerTrust;
            client.SimpleAuth -= OnSimpleAuth;
            client.Dispose();
        }

        #endregion

        /// <summary>
        /// Asks the user through a warning box, which runs on the UI thread. On yes it returns
        /// credentials that keep the reported failures, with false as the second argument;
        /// otherwise it returns null.
        /// </summary>
        private SSLServerTrustCredentials OnAuthSSLServerTrust(string realm, SSLServerCertInfo certInfo, SSLServerTrustCredentials initialCreds)
        {
            if (OnShowWarningMessageBox(PromptCredentials.SSLServerTrustQuestion(realm)))
            {
                return new SSLServerTrustCredentials(initialCreds.Failures, false);
            }

            return null;
        }

        private string GetSolutionDir()
        {
            string solutionDir = FileUtils.GetParentName(context.VisualStudio.GetSolutionFileName());

            return solutionDir;
        }

        /// <summary>
        /// Resolves a path relative to the solution folder; for a solution in C:\src\App, ".."
        /// gives C:\src, because Path.GetFullPath collapses the "..".
        /// </summary>
        private string GetFullWcRootPath(string wcRootRelative)
        {
            string baseDir = GetSolutionDir();
            string fullWcRootPath = Path.GetFullPath(Path.Combine(baseDir, wcRootRelative));

            return fullWcRootPath;
        }

        /// <summary>
        /// Inverse of GetFullWcRootPath, relative to the same solution folder.
        /// </summary>
        private string GetRelativeWcRootPath(string wcRootFull)
        {
            string baseDir = GetSolutionDir();
            string relativePath = FileUtils.GetRelativePath(baseDir, wcRootFull);

            return relativePath;
        }

        private void OnImportLogMessage(string message)
        {
            importLogMessages.Add(message);
        }

        /// <summary>
        /// Order matters: SetupWcRoot must set wizard.WcRoot before SetupWcRootError checks it.
        /// Each Setup step catches and logs its own exceptions, so the dialog still opens if one of
        /// them fails. The handlers are removed once the modal dialog returns.
        /// </summary>
        public void Exec()
        {
            string fileName = context.VisualStudio.GetSolutionFileName();
            ProjectInfo[] infos = context.VisualStudio.GetSolutionProjects();
            string solutionName = Path.GetFileNameWithoutExtension(fileName);

            SetupWcRoot(infos, fileName);
            SetupNewRepository(solutionName);
            SetupExistingRepository(solutionName);

            wizard.ManualWcRootSetupChecked += OnManualWcRootSetupChecked;
            wizard.MultipleWcRootReadMoreClicked += OnMultipleWcRootReadMoreClicked;
            wizard.RepoBrowserClicked += OnRepoBrowserClicked;
            wizard.WcRootBrowseClicked += WcRootBrowseClicked;
            wizard.NextClicked += OnNextClicked;
            wizard.BackClicked += OnBackClicked;

            verificator.ShowErrorMessageBox += OnShowErrorMessageBox;
            verificator.ShowWarningMessageBox += OnShowWarningMessageBox;

            // Picks the start page before SetupWcRootError runs, so that method's
            // UpdateWizardButtons call applies to the page that will actually be shown.
            SetupMultipleWcRootWarning();
            SetupWcRootError();

            DialogResult result = wizard.ShowModalDialog(ownerWindow);

            wizard.ManualWcRootSetupChecked -= OnManualWcRootSetupChecked;
            wizard.MultipleWcRootReadMoreClicked -= OnMultipleWcRootReadMoreClicked;
            wizard.RepoBrowserClicked -= OnRepoBrowserClicked;
            wizard.WcRootBrowseClicked -= WcRootBrowseClicked;
            wizard.NextClicked -= OnNextClicked;
            wizard.BackClicked -= OnBackClicked;

            verificator.ShowErrorMessageBox -= OnShowErrorMessageBox;
            verificator.ShowWarningMessageBox -= OnShowWarningMessageBox;

            if (result == DialogResult.OK)
            {
                SaveDialogSettings();
            }
        }

        /// <summary>
        /// On failure the error is logged and wizard.WcRoot keeps whatever value it had.
        /// </summary>
        private void SetupWcRoot(ProjectInfo[] projects, string solutionFileName)
        {
            try
            {
                wizard.WcRoot = AddSolutionWcRootComputer.ComputeWcRoot(solutionFileName, projects);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        private void SetupNewRepository(string solutionName)
        {
            try
            {
                wizard.NewRepositoryLocation = Path.Combine(optionsAccessor.GetNewReposBaseDir(), solutionName);
                wizard.CreateNewRepo = optionsAccessor.GetCreateNewRepoOption();
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        /// <summary>
        /// Starts from the repository URL history. When a base URL is stored, a guess made of base,
        /// solution name and "trunk" is placed first, and baseUrlSelected stays true. With an empty
        /// base only the history is offered and the flag is false. The wizard gets no list at all
        /// when the result is empty.
        /// </summary>
        private void SetupExistingRepository(string solutionName)
        {
            try
            {
                List<string> repolist = new List<string>(context.TortoiseSvn.GetRepoURLHistory(""));

                string baseUrl = optionsAccessor.GetExistingReposBaseDir();

                bool baseUrlSelected = true;

                if (baseUrl != String.Empty)
                {
                    baseUrl = baseUrl.TrimEnd('/');

                    string url = URL.Combine(baseUrl, solutionName, "trunk");

                    repolist.Insert(0, url);
                }
                else
                {
                    baseUrlSelected = false;
                }

                if (repolist.Count > 0)
                {
                    wizard.SetRepositoryUrlList(repolist.ToArray(), baseUrlSelected);
                }
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        private void OnManualWcRootSetupChecked()
        {
            UpdateWizardButtons();
        }

        /// <summary>
        /// Opens the help page about multiple roots in the default browser through Process.Start.
        /// </summary>
        private void OnMultipleWcRootReadMoreClicked()
        {
            Process.Start(@"http://www.vendor.example/multiple-wcroots.html");
        }

        /// <summary>
        /// Sets the buttons for the current page. ValidateSolution allows Next only after the user
        /// opts for a manual root. SetWorkingCopyRoot combines Previous (multiple roots) and Next
        /// (no fatal error), and Cancel is always present. Import has no buttons while it runs, and
        /// Finish has only Next, which OnNextClicked turns into closing the dialog.
        /// </summary>
        private void UpdateWizardButtons()
        {
            switch (wizard.CurrentPage)
            {
                default:
                    break;
                case WizardPages.ValidateSolution:
                    if (wizard.ManualWcRootSetup)
                    {
                        wizard.EnableWizardButtons(WizardButtons.Next | WizardButtons.Cancel);
                    }
                    else
                    {
                        wizard.EnableWizardButtons(WizardButtons.Cancel);
                    }
                    break;
                case WizardPages.SetWorkingCopyRoot:
                    WizardButtons buttons = WizardButtons.Cancel;

                    if (multipleWcRoot)
                        buttons |= WizardButtons.Previous;

                    if (!fatalWcRootError)
                        buttons |= WizardButtons.Next;

                    wizard.EnableWizardButtons(buttons);
                    break;
                case WizardPages.SetRepositoryType:
                    wizard.EnableWizardButtons(
                        WizardButtons.Previous | WizardButtons.Next |
                        WizardButtons.Cancel);
                    break;
                case WizardPages.SetNewRepository:
                    wizard.EnableWizardButtons(
                        WizardButtons.Previous | WizardButtons.Next |
                        WizardButtons.Cancel);
                    break;
                case WizardPages.SetExistingRepository:
                    wizard.EnableWizardButtons(
                        WizardButtons.Previous | WizardButtons.Next |
                        WizardButtons.Cancel);
                    break;
                case WizardPages.Import:
                    wizard.EnableWizardButtons(WizardButtons.None);
                    break;
                case WizardPages.Confirm:
                    wizard.EnableWizardButtons(
                        WizardButtons.Previous | WizardButtons.Next |
                        WizardButtons.Cancel);
                    break;
                case WizardPages.Finish:
                    wizard.EnableWizardButtons(WizardButtons.Next);
                    break;
            }
        }

        /// <summary>
        /// Mirror of GetNextPage; Confirm leads back to whichever repository page matches
        /// CreateNewRepo. None means there is no earlier page.
        /// </summary>
        private WizardPages GetPrevPage(WizardPages page)
        {
            switch (page)
            {
                default:
                    return WizardPages.None;
                case WizardPages.ValidateSolution:
                    return WizardPages.None;
                case WizardPages.SetWorkingCopyRoot:
                    return WizardPages.ValidateSolution;
                case WizardPages.SetRepositoryType:
                    return WizardPages.SetWorkingCopyRoot;
                case WizardPages.SetNewRepository:
                    return WizardPages.SetRepositoryType;
                case WizardPages.SetExistingRepository:
                    return WizardPages.SetRepositoryType;
                case WizardPages.Confirm:
                    if (wizard.CreateNewRepo)
                    {
                        return WizardPages.SetNewRepository;
                    }
                    else
                    {
                        return WizardPages.SetExistingRepository;
                    }
                case WizardPages.Import:
                    return WizardPages.Confirm;
                case WizardPages.Finish:
                    return WizardPages.Import;
            }
        }

        /// <summary>
        /// Linear order with one branch at SetRepositoryType on CreateNewRepo; None starts at
        /// ValidateSolution and Finish leads to None.
        /// </summary>
        private WizardPages GetNextPage(WizardPages page)
        {
            switch (page)
            {
                default:
                    return WizardPages.None;
                case WizardPages.None:
                    return WizardPages.ValidateSolution;
                case WizardPages.ValidateSolution:
                    return WizardPages.SetWorkingCopyRoot;
                case WizardPages.SetWorkingCopyRoot:
                    return WizardPages.SetRepositoryType;
                case WizardPages.SetRepositoryType:
                    if (wizard.CreateNewRepo)
                    {
                        return WizardPages.SetNewRepository;
                    }
                    else
                    {
                        return WizardPages.SetExistingRepository;
                    }
                case WizardPages.SetNewRepository:
                    return WizardPages.Confirm;
                case WizardPages.SetExistingRepository:
                    return WizardPages.Confirm;
                case WizardPages.Confirm:
                    return WizardPages.Import;
                case WizardPages.Import:
                    return WizardPages.Finish;
                case WizardPages.Finish:
                    return WizardPages.None;
            }
        }

        /// <summary>
        /// Back does nothing on ValidateSolution or on any page without a predecessor.
        /// </summary>
        private void OnBackClicked()
        {
            WizardPages prevPage = GetPrevPage(wizard.CurrentPage);

            if (prevPage != WizardPages.None)
            {
                GoToPage(prevPage);
            }
        }

        /// <summary>
        /// The root page is checked synchronously and blocks on failure. The new-repository check
        /// calls GoToNextPage itself when it passes. The existing-repository check runs
        /// asynchronously and advances in OnAfterRepoVerificationFinished, so both of those
        /// branches return here without moving.
        /// </summary>
        private void OnNextClicked()
        {
            if (wizard.CurrentPage == WizardPages.SetWorkingCopyRoot)
            {
                if (!VerifyWorkingCopyRoot())
                    return;
            }
            else if (wizard.CurrentPage == WizardPages.SetNewRepository)
            {
                VerifyNewRepository();
                return;
            }
            else if (wizard.CurrentPage == WizardPages.SetExistingRepository)
            {
                VerifyExistingRepository();
                return;
            }
            else if (wizard.CurrentPage == WizardPages.Finish)
            {
                wizard.CloseDialog();
                return;
            }

            GoToNextPage();
        }

        /// <summary>
        /// After the move, entering Confirm fills the summary. A new repository shows its location
        /// and no missing folders, while an existing one shows the canonical URL and the folders
        /// the check found missing. Entering Import starts the import at once.
        /// </summary>
        private void GoToNextPage()
        {
            WizardPages nextPage = GetNextPage(wizard.CurrentPage);

            GoToPage(nextPage);

            if (wizard.CurrentPage == WizardPages.Confirm)
            {
                string repoUrl;

                if (wizard.CreateNewRepo)
                {
                    repoUrl = wizard.NewRepositoryLocation;
                }
                else
                {
                    repoUrl = URL.MakeCanonicalUrl(wizard.ExistingRepositoryURL);
                }

                if (wizard.CreateNewRepo)
                {
                    wizard.SetupConfirmPage(true, wizard.WcRoot, repoUrl, new string[0]);
                }
                else
                {
                    wizard.SetupConfirmPage(false, wizard.WcRoot, repoUrl, wizard.UnexistingRepoFolders);
                }
            }

            if (wizard.CurrentPage == WizardPages.Import)
            {
                OnImportSolution();
            }
        }

        #region ValidateSolution page

        /// <summary>
        /// Returns true when the solution has at most one root; otherwise it shows a warning
        /// listing the roots and returns false.
        /// </summary>
        bool UpdateMultipleWcRootWarning()
        {
            string fileName = context.VisualStudio.GetSolutionFileName();
            ProjectInfo[] infos = context.VisualStudio.GetSolutionProjects();
            string[] roots = AddSolutionWcRootComputer.GetSolutionRoots(fileName, infos);

            if (roots.Length > 1)
            {
                wizard.ShowMultipleWcRootWarning(roots);
                return false;
            }
            return true;
        }

        private void SetupMultipleWcRootWarning()
        {
            try
            {
                multipleWcRoot = !UpdateMultipleWcRootWarning();

                if (multipleWcRoot == true)
                {
                    GoToPage(WizardPages.ValidateSolution);
                }
                else
                {
                    GoToPage(WizardPages.SetWorkingCopyRoot);
                }
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        /// <summary>
        /// Runs at startup and after each browse for a root. If the root or an ancestor is already
        /// versioned, the verificator returns that folder; when it equals the root itself, the root
        /// message is used, otherwise the parent message. Either case is fatal and removes Next. If
        /// not, items outside the root give a non-fatal warning listing them, and with none the
        /// error area is hidden.
        /// </summary>
        private void SetupWcRootError()
        {
            try
            {
                string solutionFileName = context.VisualStudio.GetSolutionFileName();
                ProjectInfo[] projects = context.VisualStudio.GetSolutionProjects();

                fatalWcRootError = false;
                string wcRootParent;
                if (verificator.CheckForSvnFoldersUp(wizard.WcRoot, out wcRootParent))
                {
                    if (wizard.WcRoot == wcRootParent)
                    {
                        wizard.ShowWcRootError(true, AddSolutionPrompts.WorkingCopyRootIsUnderSvn(), new string[0]);
                    }
                    else
                    {
                        wizard.ShowWcRootError(true, AddSolutionPrompts.WorkingCopyParentIsUnderSvn(wcRootParent), new string[0]);
                    }
                    fatalWcRootError = true;
                }
                else
                {
                    string[] outside = AddSolutionVerificator.GetItemsOutsideWcRoot(wizard.WcRoot, solutionFileName, projects);
                    if (outside.Length > 0)
                    {
                        wizard.ShowWcRootError(false,
                            AddSolutionPrompts.SolutionItemsOutsideWorkingCopyRoot(),
                            outside);
                    }
                    else
                    {
                        wizard.HideWcRootError();
                    }
                }

                UpdateWizardButtons();
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
            }
        }

        #endregion

        #region Finish page

        /// <summary>
        /// The headline about items left out of the solution is used only when the import did not
        /// fail and the verificator finds such items; otherwise the generic log headline is shown.
        /// The messages are shown in both cases.
        /// </summary>
        private void UpdateFinishPage(bool failed, params string[] messages)
        {
            string solutionFileName = context.VisualStudio.GetSolutionFileName();
            ProjectInfo[] infos = context.VisualStudio.GetSolutionProjects();

            if (verificator.CheckForItemsNotIncludedIntoSolution(wizard.WcRoot, ignoresProvider, solutionFileName, infos) && !failed)
            {
                wizard.ShowResultLogs(AddSolutionPrompts.ThereAreItemsNotIncludedIntoSolution(), messages);
            }
            else
            {
                wizard.ShowResultLogs(AddSolutionPrompts.ThereAreImportLogMessages(), messages);
            }
        }

        #endregion

        #region VS restarting related methods

        /// <summary>
        /// Stores the choices as defaults for the next run. For a new repository the parent of the
        /// chosen location becomes the base folder, so C:\Repos\App stores C:\Repos, and
        /// SetupNewRepository later appends the solution name to it.
        /// </summary>
        private void SaveDialogSettings()
        {
            // save Create new repository option
            optionsAccessor.SetCreateNewRepoOption(wizard.CreateNewRepo);

            if (wizard.CreateNewRepo)
            {
                // NOTE: this will produce unexpected results if the new repository location was user-modified
                //               so that newReposBaseDir will be not the immediate parent of wizard.NewRepositoryLocation
                string newReposBaseDir = FileUtils.GetParentName(wizard.NewRepositoryLocation);
                if (newReposBaseDir != null)
                {
                    optionsAccessor.SetNewReposBaseDir(newReposBaseDir);
                }
            }
            else
            {
                // we assume that solution name is a folder name in a repository url entered
                string solutionName = Path.GetFileNameWithoutExtension(context.VisualStudio.GetSolutionFileName());

                // The base URL is derived from the canonical URL and the solution name; when none
                // is recognised an empty string is stored, which makes SetupExistingRepository
                // offer only the history.
                string existingRepositoryURL = URL.MakeCanonicalUrl(wizard.ExistingRepositoryURL);

                string solutionUrl = RepoPathRecognizer.RecognizeRepoBaseURL(existingRepositoryURL, solutionName);

                if (solutionUrl != null)
                {
                    optionsAccessor.SetExistingReposBaseDir(solutionUrl);
                }
                else
                {
                    optionsAccessor.SetExistingReposBaseDir(String.Empty);
                }

                // The URL is added to the history as the user entered it, not in canonical form.
                context.TortoiseSvn.AddUrlToRepoHistory("", wizard.ExistingRepositoryURL);
            }
        }

        #endregion

        #region import-related code

        /// <summary>
        /// Runs on the UI thread. All wizard values are read here so the background call gets plain
        /// arguments. The relative root is written to the solution through WcRootControl before the
        /// import starts. If this setup throws, the error is shown and the wizard jumps to Finish.
        /// </summary>
        void OnImportSolution()
        {
            try
            {
                // Hooked before the background call starts so every import log line is collected;
                // AfterImport unhooks it.
                importMessageLogger.OnLogMessage += OnImportLogMessage;

                wizard.EnableWizardButtons(WizardButtons.None);

                bool createNewRepo = wizard.CreateNewRepo;

                string newRepositoryLocation = wizard.NewRepositoryLocation;
                string existingRepositoryURL = wizard.ExistingRepositoryURL;
                string wcRoot = wizard.WcRoot;
                string wcRootRelativePath = GetRelativeWcRootPath(wcRoot);
                string message = wizard.Message;
                string[] unexisting = wizard.UnexistingRepoFolders;

                context.WcRootControl.SetWCRootRelativePath(wcRootRelativePath);

                // The delegate is also passed as the async state, so OnImportFinished can call
                // EndInvoke on the same instance.
                AsyncImportProcDelegate w = AsyncImportProc;

                w.BeginInvoke(createNewRepo, existingRepositoryURL, newRepositoryLocation, wcRoot, message, context.VisualStudio.GetSolutionFileName(), unexisting, context.VisualStudio.GetSolutionProjects(), OnImportFinished, w);
            }
            catch (Exception ex)
            {
                Log.ReportException(ex);
                wizard.ShowErrorMessageBox(ExceptionMessageRetriever.GetMessage(ex));
                GoToPage(WizardPages.Finish);
            }
        }

        private void GoToPage(WizardPages page)
        {
            wizard.CurrentPage = page;
            UpdateWizardButtons();
        }

        /// <summary>
        /// Runs as the completion callback of BeginInvoke, not on the UI thread. EndInvoke rethrows
        /// any exception from AsyncImportProc; it is caught and handed to AfterImport through
        /// threadSwitcher.
        /// </summary>
        void OnImportFinished(IAsyncResult ar)
        {
            AsyncImportProcDelegate del = (AsyncImportProcDelegate)ar.AsyncState;

            Exception occurredException = null;

            try
            {
                del.EndInvoke(ar);
            }
            catch (Exception e)
            {
                occurredException = e;
            }

            threadSwitcher.Invoke(new AfterImportDelegate(AfterImport), occurredException);
        }

        /// <summary>
        /// Always ends on the Finish page. A failure shows the failed status with the exception
        /// message; success shows the success status and lists log lines only if any were
        /// collected.
        /// </summary>
        void AfterImport(Exception occurredException)
        {
            GoToPage(WizardPages.Finish);

            importMessageLogger.OnLogMessage -= OnImportLogMessage;

            if (occurredException != null)
            {
                Log.ReportException(occurredException);

                string message = ExceptionMessageRetriever.GetMessage(occurredException);

                wizard.SetResultStatus(AddSolutionPrompts.Failed(), true);
                UpdateFinishPage(true, message);
            }
            else
            {
                wizard.SetResultStatus(AddSolutionPrompts.Success(), false);

                if (importLogMessages.Count > 0)
                {
                    string[] messages = importLogMessages.ToArray();

                    UpdateFinishPage(false, messages);
                }
            }
        }

        /// <summary>
        /// Runs on the background call. A new repository is created first, and the import goes into
        /// "trunk" under the created folder, whose URL is also added to the history. An existing
        /// URL is made canonical. Progress goes through loggerProxy.
        /// </summary>
        void AsyncImportProc(bool createNewRepo, string existingRepositoryURL, string newRepositoryLocation, string wcRoot, string message, string solutionFileName, string[] unexisting, ProjectInfo[] projects)
        {
            string repositoryUrl;

            if (createNewRepo)
            {
                string createdFolder;
                // creating new repostiory
                executor.CreateDefaultRepo(newRepositoryLocation, message, out createdFolder);

                repositoryUrl = URL.Combine(createdFolder, "trunk");

                context.TortoiseSvn.AddUrlToRepoHistory("", repositoryUrl);
            }
            else
            {
                repositoryUrl = URL.MakeCanonicalUrl(existingRepositoryURL);
            }

            executor.DoImport(wcRoot, repositoryUrl, message, solutionFileName, projects, unexisting, loggerProxy);
        }

        #endregion

        #region miscellaneous

        /// <summary>
        /// May be called by the SVN client off the UI thread; the wizard's login prompt runs
        /// through threadSwitcher, and its return value is passed back as the credentials.
        /// </summary>
        SimpleCredentials OnSimpleAuth(string realm, SimpleCredentials initialCreds)
        {
            SimpleAuthCallback del = wizard.DoSimpleAuth;

            return (ManagedSVN.SimpleCredentials)threadSwitcher.Invoke(del, realm, initialCreds);
        }

        /// <summary>
        /// Opens the repository browser on the URL currently typed in the wizard.
        /// </summary>
        private void OnRepoBrowserClicked()
        {
            PathCommandTargetProvider provider = new PathCommandTargetProvider(wizard.ExistingRepositoryURL, TargetKind.File);

            UrlRepoBrowserCommand command = new UrlRepoBrowserCommand(context, provider);
            command.Exec();
        }

        /// <summary>
        /// The current root is passed to the folder browser as a path relative to the solution
        /// folder, or as "" when none is set. If the user accepts, the returned relative path is
        /// made absolute and the root checks run again.
        /// </summary>
        private void WcRootBrowseClicked()
        {
            string baseDir = GetSolutionDir();

            string wcRootRelative = "";
            if (wizard.WcRoot.Length > 0)
            {
                wcRootRelative = GetRelativeWcRootPath(wizard.WcRoot);
            }

            // show folder browser
            if (WcRootFolderBrowser.Browse(baseDir, ref wcRootRelative, wizard))
            {
                wizard.WcRoot = GetFullWcRootPath(wcRootRelative);

                SetupWcRootError();
            }
        }

        private bool VerifyWorkingCopyRoot()
        {
            return verificator.VerifyWorkingCopyRoot(wizard, context.VisualStudio);
        }

        /// <summary>
        /// Moves on only when the check passes; failures reach the user through the verificator's
        /// message box events.
        /// </summary>
        private void VerifyNewRepository()
        {
            string repositoryLocation = wizard.NewRepositoryLocation;
            if (verificator.VerifyNewRepository(repositoryLocation))
            {
                GoToNextPage();
            }
        }

        /// <summary>
        /// Only builds the operation; the executor's before and after events handle the progress
        /// display, the buttons and moving to the next page.
        /// </summary>
        private void VerifyExistingRepository()
        {
            string url = wizard.ExistingRepositoryURL;
 
            AddSolutionVerificationOp op = new AddSolutionVerificationOp(url, verificator);

            existingRepoVerificationExecutor.Execute(op);
        }

        /// <summary>
        /// Marshals the verificator's error box onto the UI thread.
        /// </summary>
        private void OnShowErrorMessageBox(string message)
        {
            threadSwitcher.Invoke(new ShowErrorMessageBoxHandler(wizard.ShowErrorMessageBox), message);
        }

        /// <summary>
        /// Same as OnShowErrorMessageBox, but returns the user's answer from the warning box.
        /// </summary>
        private bool OnShowWarningMessageBox(string message)
        {
            return (bool)threadSwitcher.Invoke(new ShowWarningMessageBoxHandler(wizard.ShowWarningMessageBox), message);
        }

        private void OnBeforeRepoVerificationStarted(IAsyncOperation operation)
        {
            wizard.ShowRepoUrlVerificationProgress(true);
            wizard.EnableWizardButtons(WizardButtons.None);
        }

        /// <summary>
        /// Restores the buttons for the current page first. An exception is shown as an error. On a
        /// passed check, the missing folders are kept for the Confirm page and the wizard advances;
        /// a failed check leaves the page as it is.
        /// </summary>
        private void OnAfterRepoVerificationFinished(IAsyncOperation operation, Exception occurredException)
        {
            wizard.ShowRepoUrlVerificationProgress(false);
            UpdateWizardButtons();

            if (occurredException != null)
            {
                wizard.ShowErrorMessageBox(occurredException.Message);
                return;
            }

            AddSolutionVerificationOp op = (AddSolutionVerificationOp)operation;

            if (op.Result.Result == true)
            {
                wizard.UnexistingRepoFolders = op.Result.Unexisting;
                GoToNextPage();
            }
        }
        #endregion

        /// <summary>
        /// One existing-repository check for AsyncExecutor. Execute writes the outcome into result,
        /// where Unexisting starts as an empty array; Dispose and Cancel do nothing.
        /// </summary>
        private class AddSolutionVerificationOp : IAsyncOperation
        {
            public class VerificationResult
            {
                public bool Result;
                public string[] Unexisting = new string[0];
            }

            VerificationResult result = new VerificationResult();

            readonly string url;
            readonly AddSolutionVerificator verificator;

            public AddSolutionVerificationOp(string url, AddSolutionVerificator verificator)
            {
                this.url = url;
                this.verificator = verificator;
            }
            #region IAsyncOperation Members

            public void Dispose()
            {

            }

            public void Execute()
            {
                // The out argument writes straight into the result's Unexisting field.
                result.Result = verificator.VerifyExistingRepository(url, out result.Unexisting);
            }

            public void Cancel()
            {
            }

            public VerificationResult Result
            {
                get { return result; }
            }

            #endregion

        }
    }
}

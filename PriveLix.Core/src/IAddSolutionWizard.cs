/*
 * Declares the view contract for a wizard that adds a solution to version control: the page list,
 * the button flags and a window interface whose properties carry the user's choices (working copy
 * root, new or existing repository, folders still to create). User actions come back as events
 * such as NextClicked and BackClicked. The code driving the wizard moves it by setting CurrentPage
 * and enabling buttons, and fills it through the Setup and Show methods.
 */
using System;
using System.Windows.Forms;
using ManagedSVN;

namespace PriveLix.Core
{
    /// <summary>
    /// Each value is a distinct power of two, so values combine. For example, Previous | Next is 3,
    /// and None (0) names no button.
    /// </summary>
    [Flags]
    public enum WizardButtons
    {
        None = 0,
        Previous = 1,
        Next = 2,
        Cancel = 4
    }

    public enum WizardPages
    {
        /// <summary>
        /// None is -1, which lies outside the 0 to 7 range used by the real pages.
        /// </summary>
        None = -1,
        ValidateSolution = 0,
        SetWorkingCopyRoot = 1,
        SetRepositoryType = 2,
        SetNewRepository = 3,
        SetExistingRepository = 4,
        Confirm = 5,
        Import = 6,
        Finish = 7,
    }

    public interface IAddSolutionWizard : System.Windows.Forms.IWin32Window
    {
        string WcRoot { get; set; }
        string NewRepositoryLocation { get; set; }

        bool CreateNewRepo { get; set; }

        string ExistingRepositoryURL { get; set; }
        string[] UnexistingRepoFolders { get; set; }

        string Message { get; }

        WizardPages CurrentPage { get; set; }

        bool ManualWcRootSetup { get; }

        event MethodInvoker ManualWcRootSetupChecked;
        event MethodInvoker MultipleWcRootReadMoreClicked;
        event MethodInvoker RepoBrowserClicked;

        event MethodInvoker WcRootBrowseClicked;

        event MethodInvoker NextClicked;
        event MethodInvoker BackClicked;

        DialogResult ShowModalDialog(IWin32Window owner);
        void CloseDialog();
        
        void SetRepositoryUrlList(string[] urls, bool selectFirst);

        void ShowErrorMessageBox(string message);
        bool ShowWarningMessageBox(string message);

        /// <summary>
        /// Takes the realm and initial credentials and returns a SimpleCredentials value.
        /// </summary>
        SimpleCredentials DoSimpleAuth(string realm, SimpleCredentials initialCreds);
        
        void EnableWizardButtons(WizardButtons buttons);
        void SetResultStatus(string message, bool failed);

        void ShowResultLogs(string prompt, params string[] messages);
        void SetupConfirmPage(bool newRepo, string wcRoot, string repositoryLocation, string[] unexisting);
        void ShowMultipleWcRootWarning(string[] roots);

        void ShowWcRootError(bool fatal, string prompt, params string[] messages);
        void HideWcRootError();

        void ShowRepoUrlVerificationProgress(bool show);
    }
}

using System.Windows.Forms;
using ManagedSVN;

namespace PriveLix.Core
{
    /// <summary>
    /// Enumerates all fields that can be marked with error.
    /// </summary>
    public enum OpenSolutionDialogField
    {        
        RepositoryUrl,
        WorkingCopyRoot        
    }

    public interface IOpenSolutionDialog : IWin32Window
    {
        string RepositoryURL { get; set; }
        string SolutionName { get; set; }
        string SolutionLocation { get; set; }

        bool SolutionNameModified { get; }

        event MethodInvoker RepoBrowserClicked;
        event MethodInvoker RepoListClicked;

        event MethodInvoker LocationBrowseClicked;

        event MethodInvoker OkButtonClicked;

        event MethodInvoker WcRootChanged;

        event DialogCancelButtonClickedDelegate CancelButtonClicked;

        void SetRepositoryUrlList(string[] urls);

        DialogResult ShowModalDialog(IWin32Window owner);

        void CloseDialog(bool ok);

        void ShowErrorMessageBox(string message);

        bool ShowYesNoMessageBox(string message);

        /// <summary>
        /// Marks one of the dialog fields with specified error message.
        /// </summary>        
        /// <param name="field">The field to mark with error.</param>
        /// <param name="message">Error message.</param>
        void SetError(OpenSolutionDialogField field, string message);

        /// <summary>
        /// Resets error messages for all one of the fields.
        /// </summary>
        void ClearErrors();


        void ShowProgressAnimation(bool show);

        void EnableControls(bool enable);        

        SimpleCredentials DoSimpleAuth(string realm, SimpleCredentials initialCreds);

        void ShowMessageText(string text);
        void ShowMessageText(string format, string path);

        void EnableOK(bool enable);
    }
}

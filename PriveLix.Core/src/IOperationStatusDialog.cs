/*
 * Declares a modal progress dialog with a title, numbered progress lines, a Cancel button that can
 * be enabled and error boxes.
 */
using System.Windows.Forms;

namespace PriveLix.Core
{
    public interface IOperationStatusDialog
    {
        DialogResult ShowModalDialog(IWin32Window owner);

        void CloseDialog();

        void EnableCancelButton(bool enable);

        event MethodInvoker DialogLoaded;
        /// <summary>
        /// Cancel clicks arrive through this event, separately from CloseDialog.
        /// </summary>
        event DialogCancelButtonClickedDelegate CancelButtonClicked;

        void SetTitle(string title);

        void SetProgress(int lineNumber, string lineText);

        void ShowErrorMessageBox(string message);
    }
}

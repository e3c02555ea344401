/*
 * Declares an internal modal dialog with an OK button that can be enabled, a click event and a
 * close call carrying the outcome.
 */
using System.Windows.Forms;


namespace PriveLix.Core
{
    internal interface ICommandDialog
    {

        IWin32Window Window { get; }

        bool ShowModalDialog (IWin32Window owner);

        void CloseDialog(bool ok);

        void EnableOK(bool enable);

        void ShowErrorMessageBox(string message);

        event MethodInvoker Loaded;
        event MethodInvoker OkButtonClicked;
    }
}

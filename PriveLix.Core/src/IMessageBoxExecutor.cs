/*
 * Declares message box delegates, the warning one returning a bool, and an error executor.
 */
namespace PriveLix.Core
{
    public delegate void ShowErrorMessageBoxHandler(string message);
    public delegate bool ShowWarningMessageBoxHandler(string message);

    public interface IMessageBoxExecutor
    {
        void ShowError(string text);
    }
}

/*
 * A modal dialog the host shows for a view model (created by IUIFactory).
 */
namespace PriveLix.VS.Interface
{
    public interface IDialogView
    {
        void ShowModal();
    }
}

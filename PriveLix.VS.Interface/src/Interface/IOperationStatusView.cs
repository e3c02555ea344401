/*
 * The progress dialog of a running operation; Close ends it when the operation is done.
 */
namespace PriveLix.VS.Interface
{
    public interface IOperationStatusView : IDialogView
    {
        void Close();
    }
}

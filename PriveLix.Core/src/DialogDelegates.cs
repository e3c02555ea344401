/*
 * Delegate signatures for dialog callbacks: browse-node expansion, plus boolean field, cancel and
 * close checks.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public delegate void BeforeExpandDelegate(IBrowseDialogNode node);

    public delegate bool FieldsVerificationHandler();

    public delegate bool DialogCancelButtonClickedDelegate();

    public delegate bool CanCloseDialogDelegate();
}

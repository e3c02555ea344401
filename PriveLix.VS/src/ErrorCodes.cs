using Microsoft.VisualStudio;
namespace PriveLix.VS
{
    public class ErrorCodes
    {
        /// <summary>
        /// The operation was cancelled. This typically occurs when a Save operation is pending and the user cancels out of a save dialog box.
        /// </summary>
        public const int OLE_E_PROMPTSAVECANCELLED = -2147221492;
    }
}

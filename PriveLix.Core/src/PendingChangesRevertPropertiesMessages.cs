/*
 * Builds the caption and body of the confirmation shown before property changes are reverted on
 * folders. The wording depends on how many folders are selected.
 */
using System.IO;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public static class PendingChangesRevertPropertiesMessages
    {
        #region ConfirmationTitle

        public static string ConfirmationTitle
        {
            get { return "PriveLix"; }
        }

        #endregion

        #region ConfirmationText

        public static string ConfirmationText(Target[] targets)
        {
            // A single target is named by the last segment of its Path, so C:\wc\docs shows
            // 'docs'. Any other count, zero included, uses the plural text with the number.
            if (targets.Length == 1)
                return string.Format(
                    "Property changes will be reverted on the '{0}' folder " +
                    "(not including its files and subfolders).\r\n" +
                    "To revert these changes, click OK. To quit, click Cancel.",
                    Path.GetFileName(targets[0].Path));

            return string.Format(
                    "Property changes will be reverted on the selected {0} folders " +
                    "(not including their files and subfolders).\r\n" +
                    "To revert these changes, click OK. To quit, click Cancel.",
                    targets.Length);
        }

        #endregion
    }
}

/*
 * Fixed texts for the revert confirmation box and the progress title; ConfirmationText picks one
 * of three wordings from the targets passed in.
 */
using System.IO;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public static class PendingChangesRevertMessages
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
            // A single file target names just the file, taken from Path.GetFileName of its path.
            if (targets.Length == 1 && targets[0].Kind == TargetKind.File)
                return string.Format(
                    "All changes will be reverted in the '{0}' file.\r\n" +
                    "To revert these changes, click OK. To quit, click Cancel.",
                    Path.GetFileName(targets[0].Path));

            // A single folder target gets the recursive wording with the folder's name.
            if (targets.Length == 1 && targets[0].Kind == TargetKind.Folder)
                return string.Format(
                    "All changes will be recursively reverted in the '{0}' folder " +
                    " (including files and subfolders).\r\n" +
                    "To revert these changes, click OK. To quit, click Cancel.",
                    Path.GetFileName(targets[0].Path));

            // Every other case, several targets or one of another kind, reports only the count; an
            // empty array reads as 0 items.
            return string.Format(
                    "All changes will be recursively reverted in the selected {0} items " +
                    "(including files and subfolders).\r\n" +
                    "To revert these changes, click OK. To quit, click Cancel.",
                    targets.Length);
        }

        #endregion

        #region RevertAllConfirmationText

        public static string RevertAllConfirmationText
        {
            get
            {
                // Used when the whole working copy is reverted rather than a selection, hence the
                // warning about losing all work since the last commit.
                return
                    "All changes will be reverted in your working copy. " +
                    "Note that you will lose all your work since the last commit.\r\n" +
                    "To revert all changes, click OK. To quit, click Cancel.";
            }
        }

        #endregion

        #region Progress strings

        public static string ProgressTitle
        {
            get { return "Reverting..."; }
        }

        #endregion
    }
}

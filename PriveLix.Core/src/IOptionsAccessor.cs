/*
 * Declares get and set pairs for the extension's settings. These cover switches for quick diff,
 * internal diff, merge, update and the top-level menu; ignore lists; repository and checkout
 * folders; licence reminder dates; window placements; and prompt timestamps. Most setters return
 * void. SetQuickDiffEnabled, SetNewReposBaseDir, SetExistingReposBaseDir, SetProjectsCheckoutDir
 * and SetCreateNewRepoOption return a bool instead.
 */
using System;

namespace PriveLix.Core
{
    public interface IOptionsAccessor
    {
        bool IsNtfsReplicatorEnabled();

        bool IsQuickDiffEnabled();
        bool SetQuickDiffEnabled(bool enabled);

        /// <summary>
        /// This is a getter only; no matching setter is declared.
        /// </summary>
        bool IsQuickDiffOverviewMarginEnabled();

        bool GetAlwaysShowCommandLogFlag();
        void SetAlwaysShowCommandLogFlag(bool show);
        /// <summary>
        /// This is a getter only; no matching setter is declared here.
        /// </summary>
        bool GetStartSwitchImmediatelyFlag();

        bool GetSuppressConflictFileNotificationFlag();
        void SetSuppressConflictFileNotificationFlag(bool show);

        void SetStatusIconsStyle(PriveLix.UI.StatusIconsStyle iconsStyle);
        PriveLix.UI.StatusIconsStyle GetStatusIconsStyle();

        void SetPendingChangesDoubleClickAction(PriveLix.UI.PendingChangesDoubleClickAction action);
        PriveLix.UI.PendingChangesDoubleClickAction GetPendingChangesDoubleClickAction();

        void SetNewProjectIgnores(string[] ignores);
        string[] GetNewProjectIgnores();

        /// <summary>
        /// Unlike the new project ignores above, only a getter exists for this list.
        /// </summary>
        string[] GetSolutionDirectoryIgnores();

        string GetNewReposBaseDir();
        bool SetNewReposBaseDir(string reposBaseDir);
        string GetExistingReposBaseDir();
        bool SetExistingReposBaseDir(string reposBaseDir);

        string GetProjectsCheckoutDir();
        bool SetProjectsCheckoutDir(string dirName);

        bool GetCreateNewRepoOption();
        bool SetCreateNewRepoOption(bool create);

        bool IsLicenseExpiringWarningEnabled();
        void SetLicenseExpiringWarningEnabled(bool enabled);

        /// <summary>
        /// Plain DateTime values are used here, whereas the rating prompt getters use DateTime?,
        /// which can report that no value is set.
        /// </summary>
        DateTime GetLicenseExpiringWarningMinDate();
        void SetLicenseExpiringWarningMinDate(DateTime date);
        DateTime GetLastEvaluationReminderDate();
        void SetLastEvaluationReminderDate(DateTime date);

        string GetSshClient();
        void SetSshClient(string path);

        bool GetShowUnversionedFilesInPendingChanges();
        void SetShowUnversionedFilesInPendingChanges(bool enabled);
            
        bool IsInternalDiffEnabled ();
        void SetInternalDiffEnabled(bool enabled);
            
        bool IsInternalMergeEnabled ();
        void SetInternalMergeEnabled(bool enabled);

        bool IsInternalUpdateEnabled ();
        void SetInternalUpdateEnabled(bool enabled);

        bool GetTopLevelMenuEnabled ();
        void SetTopLevelMenuEnabled(bool enabled);

        bool ScrollToFirstChange ();
        void SetScrollToFirstChange (bool enabled);

        // The rating prompt info bar (RatingPromptController).
        event Action RatingPromptDeclinedAtChanged;
        /// <summary>
        /// Each rating prompt timestamp has its own change event. The setters return a Task, so
        /// callers can await the write.
        /// </summary>
        event Action RatingPromptPostponedAtChanged;
        DateTime? GetRatingPromptDeclinedAt();
        DateTime? GetRatingPromptPostponedAt();
        System.Threading.Tasks.Task SetRatingPromptDeclinedAtAsync(DateTime time);
        System.Threading.Tasks.Task SetRatingPromptPostponedAtAsync(DateTime time);

        // The licence info bar the user closed (LicenseNotificationController).
        bool CheckLicenseNotificationState(LicenseNotificationKind kind, Licensing.License license);
        /// <summary>
        /// The stored state is keyed by both the notification kind and the licence passed in.
        /// </summary>
        void SetLicenseNotificationState(LicenseNotificationKind kind, Licensing.License license);

        /// <summary>
        /// Separate placements are kept for the switch window and the quick commit window.
        /// </summary>
        PriveLix.VS.Interface.WindowPlacement GetSwitchWindowPlacement();
        void SetSwitchWindowPlacement(PriveLix.VS.Interface.WindowPlacement placement);

        PriveLix.VS.Interface.WindowPlacement GetQuickCommitWindowPlacement();
        void SetQuickCommitWindowPlacement(PriveLix.VS.Interface.WindowPlacement placement);

        bool IsQuickCommitSideBySideMode();
        void SetQuickCommitSideBySideMode(bool sideBySide);
    }
}

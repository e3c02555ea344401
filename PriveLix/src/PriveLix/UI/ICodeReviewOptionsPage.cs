/*
 * Declares what a code-review settings page exposes: the pending-changes double-click behaviour,
 * quick diff, and internal diff and merge switches that can be shown separately.
 */
namespace PriveLix.UI
{
  public enum PendingChangesDoubleClickAction
  {
    OpenFile,
    ShowChanges,
  }

  public interface ICodeReviewOptionsPage : IOptionsPage
  {
    PendingChangesDoubleClickAction PendingChangesDoubleClickAction { get; set; }
    bool QuickDiffEnabled { get; set; }

    void ShowInternalDiffSettings(bool show);
    bool InternalDiffEnabled { get; set; }

    void ShowInternalMergeSettings(bool show);
    bool InternalMergeEnabled { get; set; }
  }
}

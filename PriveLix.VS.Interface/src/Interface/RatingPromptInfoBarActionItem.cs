/*
 * Sentinel objects for the rating prompt's actions. Each is a distinct object, so a handler
 * matches the clicked item by reference.
 */
namespace PriveLix.VS.Interface {
  /// <summary>
  /// Action items of the rating prompt info bar, <see cref="RatingPromptInfoBar"/>.
  /// </summary>
  public static class RatingPromptInfoBarActionItem {
    public static readonly object Rate = new();
    public static readonly object Postpone = new();
    public static readonly object Decline = new();
  }
}

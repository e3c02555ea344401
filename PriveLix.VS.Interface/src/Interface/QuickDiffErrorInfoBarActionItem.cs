/*
 * Token for the quick-diff error info bar's Retry action; a plain object compares by reference.
 */
namespace PriveLix.VS.Interface {
  public static class QuickDiffErrorInfoBarActionItem {
    public static readonly object Retry = new();
  }
}

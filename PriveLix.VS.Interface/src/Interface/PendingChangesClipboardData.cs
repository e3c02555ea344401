/*
 * Clipboard payload for pending changes, made of paths plus text. IsEmpty is true only when both
 * are empty, and it dereferences both, so neither may be null.
 */
namespace PriveLix.VS.Interface {
  using System.Collections.Specialized;

  public class PendingChangesClipboardData {
    public readonly StringCollection Paths;
    public readonly string Text;

    public bool IsEmpty => Paths.Count == 0 && Text.Length == 0;

    public PendingChangesClipboardData(StringCollection paths, string text) {
      Paths = paths;
      Text = text;
    }
  }
}

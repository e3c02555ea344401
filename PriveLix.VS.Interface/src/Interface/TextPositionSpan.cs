/*
 * Span between two text positions; IsEmpty is true when Start equals Stop.
 */
namespace PriveLix.VS.Interface {
  public sealed record TextPositionSpan(TextPosition Start, TextPosition Stop) {
    public bool IsEmpty() {
      return Start.Equals(Stop);
    }
  }
}

/*
 * Immutable line range; as a record, it compares by value.
 */
namespace PriveLix.VS.Interface {
  public sealed record LineSpan(int StartLine, int StopLine);
}

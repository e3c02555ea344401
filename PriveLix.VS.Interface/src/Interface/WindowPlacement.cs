/*
 * Saved window size and maximized state; as a record, it compares by value.
 */
namespace PriveLix.VS.Interface {
  public record WindowPlacement(double Width, double Height, bool IsMaximized);
}

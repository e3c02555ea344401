/*
 * Callback for a closed document, which receives its file name.
 */
namespace PriveLix.VS.Interface {
  public delegate void DocClosedEventHandler(string docFileName);
}

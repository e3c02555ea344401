/*
 * Callback for a saved document, which receives its file name.
 */
namespace PriveLix.VS.Interface {
  public delegate void DocSavedEventHandler(string docFileName);
}

/*
 * Callback signature that reports whether the main window is now visible or hidden.
 */
namespace PriveLix.VS.Interface
{
  public delegate void MainWindowVisibilityChangedEventHandler(bool isVisible);
}

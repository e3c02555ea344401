/*
 * Callback for drag-and-drop on an area, which receives items, keyState, itemId, area and isBegin.
 */
namespace PriveLix.VS.Interface {
  public delegate void DropAreaEventHandler(string[] items, uint keyState, uint itemId, uint area, bool isBegin);
}

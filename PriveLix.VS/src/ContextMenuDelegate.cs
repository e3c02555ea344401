/*
 * Carries the screen coordinates of a requested context menu from CustomListView.
 */
namespace PriveLix.VS
{
    internal delegate void ContextMenuDelegate(int x, int y);
}

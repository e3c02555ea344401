/*
 * Declares calls that return item status for a hierarchy path, and invalidation of an item by id.
 */
namespace PriveLix.VS.Interop
{
  public interface INativeExtenderMock
  {
    int FireGetVirtualStatus(nint hierarchy, string path, string[] childs);
    int FireGetItemStatus(nint hierarchy, string path);
    void InvalidateItem(nint hierarchy, uint itemid);
  }
}

/*
 * Finds a menu item by name in a window's Active Accessibility tree and invokes it. bgm gets the
 * window's client accessible object, then FindMenuItem walks its children depth first with
 * AccessibleChildren, comparing each menu item's name with the access-key ampersands removed and
 * case ignored; the first match gets its default action.
 */
using System;
using System.Runtime.InteropServices;
using Accessibility;

/// <summary>
/// Active Accessibility helpers of the interop module.
/// </summary>
internal static class Module1 {
  private const uint OBJID_CLIENT = 0xFFFFFFFC;
  private const int ROLE_SYSTEM_MENUITEM = 12;
  private const int CHILDID_SELF = 0;
  /// <summary>
  /// Depths 0 through 8 are searched, so nine levels below the root at most.
  /// </summary>
  private const int MaxDepth = 8;

  [DllImport("oleacc.dll")]
  private static extern int AccessibleObjectFromWindow(IntPtr hwnd, uint dwObjectID, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppvObject);

  [DllImport("oleacc.dll")]
  private static extern int AccessibleChildren(IAccessible paccContainer, int iChildStart, int cChildren, [Out] object[] rgvarChildren, out int pcObtained);

  /// <summary>
  /// Opens the menu item called name in the window's accessibility tree by doing its default
  /// action; returns 1 when the item was found, 0 when not.
  /// </summary>
  public static unsafe int bgm(HWND__* hwnd, char* name) {
    Guid iid = typeof(IAccessible).GUID;
    if (AccessibleObjectFromWindow(new IntPtr(hwnd), OBJID_CLIENT, ref iid, out object root) < 0 || !(root is IAccessible))
      return 0;
    IAccessible item = FindMenuItem((IAccessible)root, new string(name), 0);
    if (item == null)
      return 0;
    item.accDoDefaultAction(CHILDID_SELF);
    return 1;
  }

  private static IAccessible FindMenuItem(IAccessible parent, string name, int depth) {
    int count = parent.accChildCount;
    if (depth > MaxDepth || count == 0)
      return null;
    object[] children = new object[count];
    // Fewer children than asked for may come back, so the loop runs to the obtained count;
    // children returned as plain child ids rather than IAccessible objects are skipped.
    if (AccessibleChildren(parent, 0, count, children, out int obtained) < 0)
      return null;
    for (int i = 0; i < obtained; i++) {
      if (!(children[i] is IAccessible child))
        continue;
      object role = child.get_accRole(CHILDID_SELF);
      string childName = child.get_accName(CHILDID_SELF);
      // A name of "&File" becomes "File" and matches "file".
      if (role is int r && r == ROLE_SYSTEM_MENUITEM && childName != null
          && string.Equals(childName.Replace("&", ""), name, StringComparison.OrdinalIgnoreCase))
        return child;
      // Each child's subtree is searched before its next sibling, so the first match in that order
      // wins.
      IAccessible found = FindMenuItem(child, name, depth + 1);
      if (found != null)
        return found;
    }
    return null;
  }
}

/*
 * Answers a list view's virtual-item text search over pending changes. It picks the first item
 * whose title starts with the typed text, ignoring case under the current culture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using PriveLix.VS.Interface;

namespace PriveLix.Core {
  public static class PendingChangesSearchHelper {
    public static void Search(SearchForVirtualItemEventArgs e, IList<IPendingChangesItem> items) {
      if (e.IsTextSearch) {
        int startIndex = e.StartIndex;
        // A start just past the last item wraps to the first one; any other out-of-range start
        // ends the search.
        if (startIndex == items.Count) {
          startIndex = 0;
        }
        if (startIndex < 0 || startIndex >= items.Count) {
          return;
        }
        // With 5 items and start 3, items 3 and 4 are checked, then 0, 1 and 2. If none match,
        // e.Index is left unchanged.
        for (int i = startIndex; i < items.Count; i++) {
          if (IsMatched(items[i], e.Text)) {
            e.Index = i;
            return;
          }
        }
        for (int i = 0; i < startIndex; i++) {
          if (IsMatched(items[i], e.Text)) {
            e.Index = i;
            return;
          }
        }
      }
    }

    private static bool IsMatched(IPendingChangesItem item, string text) {
      return item.Title.StartsWith(text, System.StringComparison.CurrentCultureIgnoreCase);
    }
  }
}

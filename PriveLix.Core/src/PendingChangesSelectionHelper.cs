/*
 * Carries list selection and focus across a refresh of pending changes items by matching items
 * through their paths rather than their indices. A multiple selection keeps only the items that
 * still exist. A single selection, and the focus, fall back to the nearest earlier old item that
 * survives, so the cursor stays near where it was.
 */
using System.Collections.Generic;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public static class PendingChangesSelectionHelper
    {
        public static int[] GetUpdatedSelection(IList<IPendingChangesItem> newItems, IList<IPendingChangesItem> oldItems, int[] oldSelection)
        {
            var newSelection = new List<int>();
            if (oldSelection.Length > 1)
            {
                for (int k = 0; k < oldSelection.Length; k++)
                {
                    // Old indices must be valid in oldItems. Items gone from the new list are
                    // dropped, and the result follows the old selection order.
                    int i = FindItemByPath(newItems, oldItems[oldSelection[k]]);
                    if (i != -1)
                    {
                        newSelection.Add(i);
                    }
                }
            }
            else if (oldSelection.Length == 1)
            {
                int oldSelectedIndex = oldSelection[0];
                int newSelectedIndex = -1;
                int i = FindItemByPath(newItems, oldItems[oldSelectedIndex]);
                if (i != -1)
                {
                    newSelectedIndex = i;
                }
                else
                {
                    // Walks back from the selected item itself, so the first step repeats the
                    // lookup just done. Example: old [a,b,c] with b selected and new [a,c]: b is
                    // missing, j=1 fails, j=0 finds a at index 0, so a becomes selected.
                    for (int j = oldSelectedIndex; j >= 0; j--)
                    {
                        int k = FindItemByPath(newItems, oldItems[j]);
                        if (k != -1)
                        {
                            newSelectedIndex = k;
                            break;
                        }
                    }
                }
                // If no earlier item survives, the selection becomes empty.
                if (newSelectedIndex != -1)
                {
                    newSelection.Add(newSelectedIndex);
                }
            }
            return newSelection.ToArray();
        }

        public static int GetUpdatedFocus(IList<IPendingChangesItem> newItems, IList<IPendingChangesItem> oldItems, int oldFocusIndex)
        {
            if (newItems.Count == 0)
            {
                // An empty new list means no focus.
                return -1;
            }
            // A negative old focus skips the loop and lands on 0, as does the case where no
            // earlier item survives.
            for (int i = oldFocusIndex; i >= 0; i--)
            {
                int newFocus = FindItemByPath(newItems, oldItems[i]);
                if (newFocus != -1)
                {
                    return newFocus;
                }
            }
            return 0;
        }

        private static int FindItemByPath(IList<IPendingChangesItem> items, IPendingChangesItem item)
        {
            for (int i = 0; i < items.Count; i++)
            {
                // The first path match wins.
                if (items[i].ArePathsEqual(item))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}

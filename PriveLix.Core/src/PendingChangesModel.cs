/*
 * Flat list of pending-change rows with a wrap-around search for the nearest file row before or
 * after a position. The constructor computes HasFiles once from the list it receives, so later
 * changes to that list are not reflected. Both searches begin one step away from the current index
 * and wrap at the ends. Each returns -1 for an empty list or when every row is a folder.
 */
using System;
using System.Collections.Generic;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class PendingChangesModel : IPendingChangesModel
    {
        public PendingChangesModel(IList<IPendingChangesItem> items)
        {
            Items = items;
            HasFiles = false;

            foreach (IPendingChangesItem item in Items)
            {
                if (!item.IsFolder) HasFiles = true;
            }
        }

        public IList<IPendingChangesItem> Items { get; private set; }

        public bool HasFiles { get; private set; }

        public int FindPreviousFile(int currentIndex)
        {
            int startIndex = GetPreviousIndex(currentIndex, Items.Count);
            if (startIndex == -1)
                return -1;

            // Example with 5 rows and current index 2: this loop checks 1 and 0, then the next
            // loop checks 4, 3 and 2. The current row is therefore checked last and returned if it
            // is the only file.
            for (int i = startIndex; i >= 0; i--)
            {
                if (!Items[i].IsFolder)
                    return i;
            }

            for (int i = Items.Count - 1; i > startIndex; i--)
            {
                if (!Items[i].IsFolder)
                    return i;
            }


            return -1;
        }

        public int FindNextFile(int currentIndex)
        {
            int startIndex = GetNextIndex(currentIndex, Items.Count);
            if (startIndex == -1)
                return -1;

            // Example with 5 rows and current index 3: the start is 4, then 0 through 3 are
            // checked, so the current row again comes last.
            for (int i = startIndex; i < Items.Count; i++)
            {
                if (!Items[i].IsFolder)
                    return i;
            }

            for (int i = 0; i < startIndex; i++)
            {
                if (!Items[i].IsFolder)
                    return i;
            }

            return -1;
        }

        private static int GetPreviousIndex(int currentIndex, int itemCount)
        {
            if (itemCount == 0)
                return -1;

            // -1 means no current row; like 0, it wraps to the last row.
            if (currentIndex == -1 || currentIndex == 0)
                return itemCount - 1;
            else
                return currentIndex - 1;
        }

        private static int GetNextIndex(int currentIndex, int itemCount)
        {
            if (itemCount == 0)
                return -1;

            // -1 (no current row) starts the search at the first row, and the last row wraps to 0.
            if (currentIndex == -1 || currentIndex == itemCount - 1)
                return 0;
            else
                return currentIndex + 1;
        }
    }
}

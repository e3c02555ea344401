/*
 * Model of the pending-changes window: a read-only list of rows, the change count, and selection,
 * clipboard and navigation helpers over that list.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace PriveLix.VS.Interface
{
    public interface IPendingChangesViewModel : INotifyPropertyChanged
    {
        IReadOnlyList<IPendingChangesItemViewModel> Items { get; }

        int ChangeCount { get; }

        bool IsGoToAvailable { get; }

        bool IsShowUnversionedFilesEnabled { get; set; }

        void Update();

        PendingChangesClipboardData GetClipboardData();

        IPendingChangesItemViewModel FindParentItem(IPendingChangesItemViewModel item);

        IReadOnlyList<IPendingChangesItemViewModel> GetSelectedItems();

        /// <summary>
        /// GoToNext and GoToPrevious return the item moved to; IsGoToAvailable tells whether such a
        /// move is offered.
        /// </summary>
        IPendingChangesItemViewModel GoToNext();

        IPendingChangesItemViewModel GoToPrevious();
    }
}

/*
 * List view for pending changes: callers supply image lists, push items with the selection and
 * focus indices to apply, and read the selection back. Go-to-previous, go-to-next and copy arrive
 * as events, alongside a status query for go-to.
 */
using System;
using System.Windows.Forms;

namespace PriveLix.VS.Interface
{
    public delegate bool PendingChangesGoToQueryStatusHandler();

    public interface IPendingChangesWindow
    {
        void SetStatusImages( ImageList imageList );
        void SetItemImages( ImageList imageList );
        void Update( System.Collections.Generic.IEnumerable<IPendingChangesItem> newItems, int[] newSelectedIndices, int newFocusIndex );
        void SelectItem( int index );
        int[] GetSelectedIndices();
        int GetFocusedIndex();
        int GetCurrentIndex();
        void Activate();

        event PendingChangesGoToQueryStatusHandler PendingChangesGoToQueryStatus;
        event MethodInvoker PendingChangesGoToPreviousExec;
        event MethodInvoker PendingChangesGoToNextExec;
        event EventHandler PendingChangesCopy;
    }
}

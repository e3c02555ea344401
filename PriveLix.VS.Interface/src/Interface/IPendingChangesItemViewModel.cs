/*
 * A bindable, sortable row of the pending-changes tree. Root, Parent and IndentCount give its
 * place in the tree, Type and Status give its kind and state with matching icons, and IComparable
 * orders rows against each other.
 */
using System;
using System.ComponentModel;

namespace PriveLix.VS.Interface
{
    // A row of the Pending Changes tool window: a working-copy root, a folder or a file.
    public interface IPendingChangesItemViewModel : INotifyPropertyChanged, IComparable<IPendingChangesItemViewModel>
    {
        IPendingChangesItemViewModel Root { get; }

        IPendingChangesItemViewModel Parent { get; }

        PendingChangesItemType Type { get; }

        PendingChangesItemStatus Status { get; }

        VsIcon TypeIcon { get; }

        VsIcon StatusIcon { get; }

        int IndentCount { get; }

        string ToolTip { get; }

        string Title { get; }

        string Path { get; }

        bool IsRoot { get; }

        bool IsPrimaryRoot { get; }

        bool IsVersioned { get; }

        bool IsPropertyModified { get; }

        bool IsSelected { get; set; }

        bool IsParentSelected { get; set; }

        /// <summary>
        /// Takes another item, so a row can be refreshed from a newly built one.
        /// </summary>
        void Update(IPendingChangesItemViewModel item);
    }
}

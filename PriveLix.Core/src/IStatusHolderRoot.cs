using System.Collections.Generic;

namespace PriveLix.Core
{
    /// <summary>
    /// The status tree of one working-copy root of a MultiRootStatusHolder. An update is built in two
    /// steps: Begin* prepares it without touching what the root holds, Commit (under the updater's
    /// lock) puts it in and adds the paths whose status changed.
    /// </summary>
    public interface IStatusHolderRoot
    {
        string RootPath { get; }

        bool IsIgnored(string relativePath);

        IStatusHolderRootTransaction BeginUpdateFull(IReadOnlyList<RecursiveStatus> statuses);

        IStatusHolderRootTransaction BeginUpdateEditedStatuses(IEditedStatusProvider editedStatusProvider);
    }

    public interface IStatusHolderRootTransaction
    {
        void Commit(ICollection<string> changedPaths);
    }
}

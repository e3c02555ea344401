using System.Collections.Generic;
using ManagedSVN;

namespace PriveLix.Core
{
    public delegate RawStatus PathStatusProviderDelegate(string path);

    public interface IStatusProvider
    {
        NodeStatus GetStatus(string path);
        NodeStatus GetWCStatus ();
        RawStatus GetActualStatus(string path);

        int GetLocksCount(string path);
        int GetWCLocksCount();

        /// <summary>
        /// Determines whether the given path has empty pristine copy. This is used to determine is a file is added or just
        /// versioned.
        /// </summary>
        /// <param name="path">The path to check for empty pristine content.</param>
        /// <param name="loadStatusFromDisk">if set access disk to get fresh status information.</param>
        /// <returns>Return true if the specified path has empty pristine content.</returns>
        bool HasEmptyPristineFile(string path, bool loadStatusFromDisk);

        IEnumerable<PathRawStatus> GetPendingChanges();

        event PathStatusChangedEventHandler PathStatusChanged;
    }
}

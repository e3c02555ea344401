using System;
using ManagedSVN;
using System.Collections.Generic;

namespace PriveLix.Core
{
    public delegate void PathStatusChangedEventHandler(String[] paths, bool fullRefresh);

    public interface IStatusHolder
    {
        NodeStatus GetStatus(string path);

        int GetIntegralLocksCount(string path);

        IEnumerable<PathRawStatus> GetPendingChanges();

        /// <summary>
        /// Does the repository for a given URL holds a folder or file, which is deleted?
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="revision">The revision.</param>
        /// <returns>True if repository holds a deleted item for specified URL. Otherwise False.</returns>
        bool ContainsDeletedItem(string url, int revision);


        string[] UpdateStatuses(params StatusRoot[] statusRoots);  

        
        bool IsIgnored (string path);

        
    }
}

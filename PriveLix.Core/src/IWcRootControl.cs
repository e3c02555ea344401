/*
 * Declares the working copy root source: the root directory, the set of roots, and relative paths
 * in current, manual and automatic form. It also provides a setter, a cache flush and a change
 * event.
 */
namespace PriveLix.Core
{
    public delegate void WCRootChangedEventHandler(IWcRootControl sender);

    public interface IWcRootControl
    {
        string GetWCRootDirectory();

        WcRootSet GetWCRoots();

        string GetWCRootRelativePath();

        string GetManualWCRootRelativePath();
        string GetAutomaticWCRootRelativePath();

        void SetWCRootRelativePath(string wcRootRelativePath);

        /// <summary>
        /// FlushCaches is declared separately from the getters, so values may be cached between
        /// calls.
        /// </summary>
        void FlushCaches();

        event WCRootChangedEventHandler WCRootChanged;
    }

}

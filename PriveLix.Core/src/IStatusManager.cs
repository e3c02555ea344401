/*
 * Declares status refresh for chosen paths or the whole working copy, between Connect with a root
 * and Disconnect.
 */
using ManagedSVN;

namespace PriveLix.Core
{
    public interface IStatusManager
    {
        void UpdatePaths(params string[] paths);

        void UpdateWorkingCopy(bool fullRefresh);

        void Connect(string wcroot);
        void Disconnect();
    }
}

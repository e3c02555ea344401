/*
 * Declares a watcher connected to a working copy root that reports changed paths through
 * PathsChanged.
 */
namespace PriveLix.Core
{
    public delegate void PathsChangedDelegate(params string[] path);

    public interface IFileSystemNotifier
    {
        bool IsConnected();
        void Connect(string wcroot);
        void Disconnect();

        event PathsChangedDelegate PathsChanged;
    }
}

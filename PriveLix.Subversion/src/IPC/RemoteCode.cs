/*
 * Internal code that RemoteSession writes to its worker on close.
 */
namespace PriveLix.Subversion.IPC
{
    internal enum RemoteCode
    {
        CLOSE_SESSION = 37
    }
}

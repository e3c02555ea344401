/*
 * Starts a process and returns an object to focus or await it.
 */
namespace PriveLix.TSVN
{
    public interface ITortoiseSvnExecutor
    {
        ITortoiseSvnProcess Start();
    }
}

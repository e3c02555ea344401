/*
 * Abstracts creating an ITortoiseExecutor from a path and an argument string.
 */
namespace PriveLix.TSVN
{
    public interface ITortoiseExecutorFactory
    {
        ITortoiseExecutor Create(string path, string arguments);
    }
}

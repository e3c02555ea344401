/*
 * Each Create call returns a new TortoiseExecutor, passing the given path and arguments straight
 * to its constructor.
 */
namespace PriveLix.TSVN
{
    public class TortoiseExecutorFactory : ITortoiseExecutorFactory
    {
        public ITortoiseExecutor Create(string path, string arguments)
        {
            return new TortoiseExecutor(path, arguments);
        }
    }
}

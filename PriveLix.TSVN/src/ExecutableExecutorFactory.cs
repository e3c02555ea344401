/*
 * Builds a new TortoiseExecutor from the path and arguments; it is not started here.
 */
namespace PriveLix.TSVN
{
    public class ExecutableExecutorFactory : IExecutorFactory
    {
        public ITortoiseExecutor Create(string path, string arguments)
        {
            return new TortoiseExecutor (path, arguments);
        }
    }
}

/*
 * Builds an executor from an executable path and its command-line argument string.
 */
namespace PriveLix.TSVN
{
	public interface IExecutorFactory
	{
		ITortoiseExecutor Create(string path, string arguments);
	}
}

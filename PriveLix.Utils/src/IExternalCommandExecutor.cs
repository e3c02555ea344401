namespace PriveLix.Utils
{
    /// <summary>
    /// Runs an external program with an argument; callers depend on this interface so the launcher can be swapped.
    /// </summary>
    public interface IExternalCommandExecutor
    {
        void Run(string argument);

        void RunSync(string argument);
    }
}

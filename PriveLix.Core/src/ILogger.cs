/*
 * Declares two text outputs: a shown message and a logged output line.
 */
namespace PriveLix.Core
{
    public delegate void OnLogMessageHandler(string message);

    public interface ILogger
    {
        void ShowMessage(string message);

        void LogOutput(string message);
    }
}

/*
 * Lets an exception provide its own log text, which GetLogMessage uses instead of Message.
 */
namespace PriveLix.Utils
{
    public interface IFormattableException
    {
        string GetLogMessage();
    }
}

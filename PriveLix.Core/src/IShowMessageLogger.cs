namespace PriveLix.Core
{
    /// <summary>
    /// The logger that commands reach through their context: message boxes and the Output pane.
    /// </summary>
    public interface IShowMessageLogger : ILogger
    {
    }
}

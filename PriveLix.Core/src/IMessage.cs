namespace PriveLix.Core
{
    /// <summary>
    /// A file operation message that FileOperationsAdapter raises and the controllers and loggers process.
    /// </summary>
    public interface IMessage
    {
    }
}

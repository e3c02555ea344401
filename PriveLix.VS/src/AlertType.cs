namespace PriveLix.VS
{
    /// <summary>The kinds of Alert, each with its own icon and colours.</summary>
    public enum AlertType
    {
        Information,
        Warning,
        Error
    }
}

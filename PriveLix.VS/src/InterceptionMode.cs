namespace PriveLix.VS
{
    /// <summary>
    /// How a project type is intercepted, as read from the registry (two bits); None for types
    /// with no entry.
    /// </summary>
    public enum InterceptionMode
    {
        None = 0
    }
}

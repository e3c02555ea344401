namespace PriveLix.VS.Interface
{
    public enum CommandStatus
    {
        Enabled,
        Disabled,
        Invisible,
        HiddenContext,
        UnSupported,
    }
}

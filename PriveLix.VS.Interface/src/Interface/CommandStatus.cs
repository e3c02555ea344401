namespace PriveLix.VS.Interface
{
    public enum CommandStatus
    {
        Enabled,
        Disabled,
        Invisible,
        HiddenContext,
        UnSupported,

        // Shown nowhere (the host sets only the invisible flag for it).
        Prohibited = 5,
    }
}

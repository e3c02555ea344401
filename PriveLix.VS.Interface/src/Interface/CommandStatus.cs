namespace PriveLix.VS.Interface
{
    public enum CommandStatus
    {
        Enabled,
        Disabled,
        Invisible,
        HiddenContext,
        UnSupported,

        // Other names the commands and the host use for the same states.
        Normal = Enabled,
        Available = Enabled,
        Ok = Enabled,
        Supported = Enabled,
        Visible = Enabled,
        Latched = Enabled,
        kCommandStatusSupportedAndEnabled = Enabled,
        Unavailable = Disabled,
        Hidden = Invisible,
        kCommandStatusSupportedAndInvisible = Invisible,
        Unsupported = UnSupported,
        NotSupported = UnSupported,
        Unrecognized = UnSupported,
        Ignored = UnSupported,
        kCommandStatusNotSupported = UnSupported,

        // Shown nowhere (the host sets only the invisible flag for it).
        Prohibited = 5,
    }
}

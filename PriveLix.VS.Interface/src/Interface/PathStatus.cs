namespace PriveLix.VS.Interface
{
    public enum PathStatus
    {
        None,
        Green,
        Yellow,
        Red,

        // The host's names for the same four lights (status bar icon, glyph index, SCC status).
        Empty = None,
        Unversioned = None,
        Versioned = Green,
        Normal = Green,
        Locked = Green,
        UnderVSControl = Yellow,
        Added = Yellow,
        ExcludedFromVSControl = Red,
        Modified = Red,
    }
}

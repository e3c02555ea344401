namespace PriveLix.VS.Interface
{
    public enum ActivateWindow
    {
        None,
        ShowNoActivate,
        ShowAndActivate,

        // Other names the output window uses for the same choices.
        DoNot = None,
        NoFocus = ShowNoActivate,
        Focus = ShowAndActivate,
    }
}

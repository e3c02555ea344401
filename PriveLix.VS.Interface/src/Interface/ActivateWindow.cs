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

        // The commands' names: the log shown without focus when the "always show" option is on,
        // left alone otherwise, and brought to the front on an error.
        Output = ShowNoActivate,
        Pane = ShowNoActivate,
        OnlyIfHidden = ShowNoActivate,
        DoNotChangeCurrentPane = ShowNoActivate,
        Last = ShowNoActivate,
        UserOrOutput = ShowNoActivate,
        Window = None,
        No = None,
        ArtificalCaretOff = None,
        ActiveView = ShowAndActivate,
        AlwaysToFront = ShowAndActivate,
        ArtificalCaretOn = ShowAndActivate,

        // The newer operations' names (UpdateTask, CleanupTask, SwitchViewModel, ...), in the same three uses.
        ActivateTryNoFocus = ShowNoActivate,
        AlwaysShow = ShowNoActivate,
        OnlyIfVisible = ShowNoActivate,
        DontActivate = None,
        ActivateAndFocus = ShowAndActivate,
        Float = ShowAndActivate,
        OnlyIfHasPendingText = ShowAndActivate,
        OnlyIfRecentlyWritten = ShowAndActivate,

        // The Quick Commit panel's names: the log shown when the "always show" option is on; otherwise only the pane is activated.
        AlwaysVisible = ShowNoActivate,
        Activate = None,
    }
}

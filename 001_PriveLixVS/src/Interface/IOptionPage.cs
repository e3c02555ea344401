namespace PriveLix.VS.Interface
{
    public enum OptionsPageType
    {
        General,

        PendingChanges,
    }

    public delegate void RequestOptionPageHandler( out OptionsPageType page );
}

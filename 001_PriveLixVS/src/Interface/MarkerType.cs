namespace PriveLix.VS.Interface
{
    public delegate void MarkerCommandEventHandler( int cmd, ITextBuffer textBuffer, Marker marker );
    public enum MarkerType
    {
        Added,
        Changed,
        Deleted,
        Incremental
    }
}

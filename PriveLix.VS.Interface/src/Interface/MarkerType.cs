namespace PriveLix.VS.Interface
{
    public delegate void MarkerCommandEventHandler( int cmd, ITextBuffer textBuffer, Marker marker );
    public enum MarkerType
    {
        Added,
        Changed,
        Deleted,
        Incremental,
        // A block the quick diff leaves as it is; never drawn.
        Unchanged,

        // Other names the quick-diff code uses for the same kinds.
        InsertedContent = Added,
        // The point where deleted lines go back in: a Deleted marker covers no line of the buffer (QuickDiffUtils).
        InsertedText = Deleted,
        UpdatedContent = Changed,
        Modified = Changed,
        DeletedContent = Deleted,
        IncrementalChange = Incremental,
        Removed = Deleted,
        // The host's names for the marker kinds it registers.
        LINE_ADDED = Added,
        LINE_CHANGED = Changed,
        LINE_REMOVED = Deleted,
        INCREMENTAL_SEARCH = Incremental,
    }
}

/*
 * Handler signatures keyed by document file name: one for closing without saving, one for changes
 * to the dirty state.
 */
namespace PriveLix.VS.Interface
{
    public delegate void DocClosedNoSaveEventHandler( string docFileName );
    public delegate void DocDirtyChangedEventHandler( string docFileName, bool dirty );
}

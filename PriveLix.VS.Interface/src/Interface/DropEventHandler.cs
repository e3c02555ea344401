/*
 * Handler signatures for a drop and for its notification, each of which carries an isBegin flag.
 */
namespace PriveLix.VS.Interface
{
    public delegate void DropEventHandler( string[] items, uint keyState, uint itemId, bool isBegin );
    public delegate void DropNotifyEventHandler( bool dropped, uint effects, bool isBegin );
}

/*
 * Signature for handlers of add-item events, given the add kind and an isBegin flag.
 */
namespace PriveLix.VS.Interface
{
    public delegate void AddItemEventHandler( object sender, AddItemEventArgs e, bool isBegin );
}

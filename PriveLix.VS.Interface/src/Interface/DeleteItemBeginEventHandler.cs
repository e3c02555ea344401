/*
 * Paired handler signatures: the begin call gets the items and the removal mode, while the end
 * call gets only the sender.
 */
namespace PriveLix.VS.Interface
{
    public delegate void DeleteItemBeginEventHandler( object sender, RemoveItemsEventArgs e );
    public delegate void DeleteItemEndEventHandler( object sender );

}

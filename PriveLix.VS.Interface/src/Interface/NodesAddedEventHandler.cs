/*
 * Handler signature that receives the list of nodes that were added.
 */
namespace PriveLix.VS.Interface
{
    public delegate void NodesAddedEventHandler( object sender, NodesAddedEventArgs e );
}

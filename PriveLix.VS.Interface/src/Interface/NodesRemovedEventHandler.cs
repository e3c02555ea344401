/*
 * Handler signature that receives the list of nodes that were removed.
 */
namespace PriveLix.VS.Interface
{
    public delegate void NodesRemovedEventHandler( object sender, NodesRemovedEventArgs e );
}

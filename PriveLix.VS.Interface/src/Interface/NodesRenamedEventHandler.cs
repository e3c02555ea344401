/*
 * Handler signature that receives the list of nodes that were renamed.
 */
namespace PriveLix.VS.Interface
{
    public delegate void NodesRenamedEventHandler( object sender, NodesRenamedEventArgs e );
}

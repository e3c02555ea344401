/*
 * Handler signature that receives the remove query and may clear node results.
 */
namespace PriveLix.VS.Interface
{
    public delegate void QueryRemoveNodesEventHandler( object sender, QueryRemoveNodesEventArgs e );
}

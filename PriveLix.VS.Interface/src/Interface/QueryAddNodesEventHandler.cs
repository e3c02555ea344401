/*
 * Handler signature that receives the add query and may clear node results.
 */
namespace PriveLix.VS.Interface
{
    public delegate void QueryAddNodesEventHandler( object sender, QueryAddNodesEventArgs e );
}

/*
 * Handler signature that receives the rename query and may clear node results.
 */
namespace PriveLix.VS.Interface
{
    public delegate void QueryRenameNodesEventHandler( object sender, QueryRenameNodesEventArgs e );
}

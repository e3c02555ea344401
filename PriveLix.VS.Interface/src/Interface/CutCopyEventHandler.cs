/*
 * Handler signature that receives the item strings affected by a cut or copy.
 */
namespace PriveLix.VS.Interface
{
    public delegate void CutCopyEventHandler( string[] items );
}

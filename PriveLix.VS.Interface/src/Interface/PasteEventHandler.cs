/*
 * Handler signature that receives pasted item strings and a raw unsigned effects value.
 */
namespace PriveLix.VS.Interface
{
    public delegate void PasteEventHandler( string[] items, uint effects );
}

/*
 * Handler signature that takes the dropped item strings and a raw unsigned effect value.
 */
namespace PriveLix.VS.Interface
{
    public delegate void BeforeDropEventHandler( string[] items, uint effect );
}

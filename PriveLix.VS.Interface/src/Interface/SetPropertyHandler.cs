/*
 * Handler signature that takes a property id and a value as an object.
 */
namespace PriveLix.VS.Interface
{
    public delegate void SetPropertyHandler( int propid, object var );
}

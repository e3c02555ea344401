/*
 * Object-valued variables keyed by string, with Clear to drop them all; unlike the solution bag,
 * the values are untyped.
 */
namespace PriveLix.VS.Interface
{
    public interface IUserPropertyBag
    {
        object GetVariable( string prop );
        void SetVariable( string prop, object value );
        void Clear();
    }
}

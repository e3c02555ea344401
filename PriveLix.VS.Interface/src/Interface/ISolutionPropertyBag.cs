/*
 * String-valued variables, keyed by string, that are read with GetVariable and written with
 * SetVariable.
 */
namespace PriveLix.VS.Interface
{
    public interface ISolutionPropertyBag
    {
        string GetVariable( string prop );
        void SetVariable( string prop, string value );
    }

}

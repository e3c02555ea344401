/*
 * Switches a UIContext on or off through a single setter that takes the context and an active
 * flag.
 */
namespace PriveLix.VS.Interface
{
    public interface IUIContextManager
    {
        void SetUIContext( UIContext ctx, bool active );
    }

}

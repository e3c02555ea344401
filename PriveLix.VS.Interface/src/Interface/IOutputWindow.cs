/*
 * Output pane: clear it, write text to it, and show it, with ActivateWindow choosing whether it
 * takes focus.
 */
namespace PriveLix.VS.Interface
{
    public interface IOutputWindow
    {
        void Clear();
        void Write( string text );
        void Activate( bool activatePane, ActivateWindow activateWindow );
    }

}

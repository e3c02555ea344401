/*
 * The contract for putting a line of text in the status bar.
 */
namespace PriveLix.VS.Interface
{
    public interface IStatusBar
    {
        void SetText(string text);
    }
}

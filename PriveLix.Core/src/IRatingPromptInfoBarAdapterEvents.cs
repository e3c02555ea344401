/*
 * Four callbacks: rate, postpone and decline clicks, and closing.
 */
namespace PriveLix.Core
{
    public interface IRatingPromptInfoBarAdapterEvents
    {
        void OnRateClicked();
        void OnPostponeClicked();
        void OnDeclineClicked();
        void OnClosed();
    }
}

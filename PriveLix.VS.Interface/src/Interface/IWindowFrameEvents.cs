namespace PriveLix.VS.Interface
{
    /// <summary>
    /// Notifications from a window frame (VsWindowFrameNotifyAdapter passes them on).
    /// </summary>
    public interface IWindowFrameEvents
    {
        void OnVisibilityChanged();
        void OnClose();
    }
}

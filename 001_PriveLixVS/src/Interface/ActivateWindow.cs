namespace PriveLix.VS.Interface
{
    public enum ActivateWindow
    {
        None,
        ShowNoActivate,
        ShowAndActivate,
    }
}

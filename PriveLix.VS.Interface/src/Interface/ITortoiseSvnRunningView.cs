namespace PriveLix.VS.Interface
{
    /// <summary>
    /// The status view shown (modeless, over the Visual Studio main window) while TortoiseSVN runs.
    /// </summary>
    public interface ITortoiseSvnRunningView
    {
        void Show();

        void Close();
    }
}

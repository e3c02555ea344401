namespace PriveLix.Core
{
    /// <summary>
    /// Opens a web page (RatingPromptController's "Rate it now").
    /// </summary>
    public interface IWebBrowser
    {
        void OpenURL(string url);
    }
}

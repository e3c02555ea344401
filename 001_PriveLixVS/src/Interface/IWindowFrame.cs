namespace PriveLix.VS.Interface
{
    public interface IWindowFrame
    {
        string GetDocumentName();
        ITextView GetPrimaryView();
        ITextView GetLastActiveView();
    }
}

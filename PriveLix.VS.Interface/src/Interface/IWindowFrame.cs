/*
 * A host window frame for a document: its name, its text views, its info bar host and hierarchy
 * info, and frame events that reach a subscriber until the returned object is disposed.
 */
namespace PriveLix.VS.Interface
{
    public interface IWindowFrame
    {
        string GetDocumentName();
        ITextView GetPrimaryView();
        ITextView GetLastActiveView();

        // The conflict info bars of a document window (InfoBarWindowFrameController).
        bool IsOnScreen();
        bool IsDiffWindow();
        bool IsMergeWindow();
        IInfoBarHost GetInfoBarHost();
        IHierarchyItemInfo GetHierarchyItemInfo();
        System.IDisposable Subscribe(IWindowFrameEvents events);
    }
}

/*
 * Lists the document events the host raises (open, rename, hierarchy change, dirty, save, close),
 * plus the pair of calls that connects them to the host and disconnects them.
 */
namespace PriveLix.VS.Interface
{
    /// <summary>
    /// Events of the running document table.
    /// </summary>
    public interface IDocumentTable
    {
        event FileDocumentOpenedEventHandler FileDocumentOpened;
        /// <summary>
        /// MkDocumentChanged and DocumentHierarchyIdentityChanged share one handler type.
        /// </summary>
        event DocumentAttributeChangedEventHandler MkDocumentChanged;
        event DocumentAttributeChangedEventHandler DocumentHierarchyIdentityChanged;
        event DocDirtyChangedEventHandler DocDirtyChanged;
        event DocSavedEventHandler DocSaved;
        event DocClosedEventHandler DocClosed;
        void ConnectEvents();
        void DisconnectEvents();
    }
}

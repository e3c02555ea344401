using System;

namespace PriveLix.VS.Interface
{
    /// <summary>
    /// The document names below a Solution Explorer item, and a notice when they change.
    /// </summary>
    public interface IHierarchyItemInfo : IDisposable
    {
        event EventHandler ChildDocumentNamesChanged;
        string[] GetChildDocumentNames();
    }
}

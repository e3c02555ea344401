/*
 * Internal contract for state that is loaded from and saved to a solution property bag, with a
 * dirty flag.
 */
using Microsoft.VisualStudio.OLE.Interop;

namespace PriveLix.VS
{
    internal interface ISolutionPropertyStorage
    {
        bool IsDirty { get; }
        void BulkLoad(IPropertyBag bag);
        void BulkSave(IPropertyBag bag);
    }
}

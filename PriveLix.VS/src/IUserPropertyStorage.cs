/*
 * Internal contract for state that is loaded from and saved to a user options stream.
 */
using Microsoft.VisualStudio.OLE.Interop;

namespace PriveLix.VS
{
    internal interface IUserPropertyStorage
    {
        void BulkLoad(IStream stream);
        void BulkSave(IStream stream);
    }
}

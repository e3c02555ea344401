using System;

namespace Microsoft.VisualStudio.Shell.Interop
{
    [Flags]
    public enum _VSRDTFLAGS4
    {
        /// This document is in the middle of initialization and its GetDocumentData() will
        /// fail if called
        RDT_PendingInitialization = 0x40000,

        /// This document is in the middle of hierarchy initialization
        RDT_PendingHierarchyInitialization = 0x80000,
    }
}

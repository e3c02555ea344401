using System;

namespace Microsoft.VisualStudio.Shell.Interop
{
    [Flags]
    public enum __VSRDTATTRIB3
    {
        /// the document data is initialized
        RDTA_DocumentInitialized = 0x100000,

        /// the document hierarchy is initialized
        RDTA_HierarchyInitialized = 0x200000
    }
}

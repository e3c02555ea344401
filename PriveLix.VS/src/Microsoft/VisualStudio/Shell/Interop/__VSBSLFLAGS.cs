using System;
using Microsoft.VisualStudio;

namespace Microsoft.VisualStudio.Shell.Interop
{
    [Flags()]
    public enum __VSBSLFLAGS
    {
        /// default behaviour
        VSBSLFLAGS_None = 0x00,

        /// Make the operation blocking by not showing the Cancel button
        /// in the dialog box.
        VSBSLFLAGS_NotCancelable = 0x01,

        /// Build dependencies for target projects
        VSBSLFLAGS_LoadBuildDependencies = 0x02,

        /// Expand solution explorer on load
        VSBSLFLAGS_ExpandProjectOnLoad = 0x04,

        /// Select project on load
        VSBSLFLAGS_SelectProjectOnLoad = 0x08,

        /// Load not just requested project, but other projects in background load pending state also
        VSBSLFLAGS_LoadAllPendingProjects = 0x10
    }
}

/*
 * Asks the shell for its enumerator of open document window frames, throws on failure, and exposes
 * the enumerator as a sequence.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace PriveLix.VS
{
    public static class VsUIShellExtensions
    {
        public static IEnumerable<IVsWindowFrame> GetDocumentWindows(this IVsUIShell uiShell)
        {
            int res = uiShell.GetDocumentWindowEnum(out IEnumWindowFrames enumWindowFrames);
            ErrorHandler.ThrowOnFailure(res);

            return new EnumWindowFramesAdapter(enumWindowFrames);
        }
    }
}

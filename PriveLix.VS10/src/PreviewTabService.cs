/*
 * Declares the preview tab service type; it has no members of its own.
 */
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.VS;
using PriveLix.VS.Interface;

namespace PriveLix.VS10
{
    public class PreviewTabService : IPreviewTabService, SPreviewTabService
    {
    }
}

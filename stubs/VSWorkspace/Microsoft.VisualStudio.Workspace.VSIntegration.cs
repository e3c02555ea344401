// Stands in for Microsoft.VisualStudio.Workspace.VSIntegration 16.3.43 (Open Folder integration), which does not
// restore here (its dependency Microsoft.VisualStudio.Workspace.Extensions is not served): only the members that
// PriveLix.VS calls. Compiled into PriveLix.VS.
namespace Microsoft.VisualStudio.Workspace.VSIntegration { }
namespace Microsoft.VisualStudio.Workspace.VSIntegration.UI { }
namespace Microsoft.VisualStudio.Workspace.VSIntegration.Contracts { }

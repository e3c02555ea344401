/*
 * Decides the visibility of folder commands from the kind of item selected in the solution tree.
 */
using VisualStudioIntegration;

namespace PriveLix.Core
{
    public class FolderCommandHelper
    {
        private const string vsProjectItemKindPhysicalFolder =
            "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}";

        public static CommandStatus GetFolderCommandStatus(VisualStudioIntegration.IVisualStudio vs)
        {
            string itemKind = vs.GetSelectedItemKind();
            // Plain string ==, so the kind must match this braced GUID text exactly, case
            // included; any other kind, null too, hides the command rather than disabling it.
            if (itemKind == vsProjectItemKindPhysicalFolder)
            {
                return CommandStatus.Enabled;
            }

            return CommandStatus.Invisible;
        }
    }
}

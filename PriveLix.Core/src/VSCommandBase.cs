/*
 * Decides how a command behaves for a selection made of one main file plus non-main files. Such a
 * selection is treated as a single item, both for enabling the command and for naming it.
 */
using PriveLix.Core;
using PriveLix.VS.Interface;
using System.IO;

namespace PriveLix.Core
{
    public class VirtualSingleHelper
    {
        /// <summary>
        /// No targets gives UnSupported and one target gives Enabled. Several targets give Enabled
        /// only when they form a single main element; otherwise the result is Disabled.
        /// </summary>
        public static CommandStatus GetStatus(Target[] targets)
        {
            if (targets.Length == 0) return CommandStatus.UnSupported;
            if (targets.Length == 1) return CommandStatus.Enabled;
            if (IsSingleMainElement(targets)) return CommandStatus.Enabled;
            return CommandStatus.Disabled;
        }

        private static bool IsSingleMainElement(Target[] targets)
        {
            // Needs at least two targets: the first must be a main file and all the rest non-main
            // files, so a lone target never counts.
            if (targets.Length <= 1) return false;
            if (targets[0].Kind != TargetKind.File || !targets[0].IsMain) return false;
            for (int i = 1; i < targets.Length; i++)
            {
                if (targets[i].Kind != TargetKind.File || targets[i].IsMain) return false;
            }
            return true;
        }

        /// <summary>
        /// With the pattern "Open{0}" and a main Form1.cs followed by non-main files, the text is
        /// "Open for Form1.cs". Any other selection, including a single target, gives "Open".
        /// </summary>
        public static string GetVirtualSingleCommandName(Target[] targets, string namePattern)
        {
            string name = string.Empty;
            if (IsSingleMainElement(targets))
            {
                name = " for " + Path.GetFileName(targets[0].Path);
            }

            string text = string.Format(namePattern, name);
            return text;
        }

        // The pattern names the single main element; any other selection takes the plain name.
        public static string GetVirtualSingleCommandName(Target[] targets, string namePattern, string plainName)
        {
            if (IsSingleMainElement(targets))
            {
                return GetVirtualSingleCommandName(targets, namePattern);
            }

            return plainName;
        }
    }


}

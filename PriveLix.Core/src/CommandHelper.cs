/*
 * Decides whether a target counts as versioned. The working-copy root folder is judged by the
 * coordinator's root path state, and every other path by its integral status from the status
 * provider.
 */
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    internal sealed class CommandHelper
    {
        public static bool IsVersionedTarget(CommandContext context, Target target)
        {
            if (target.Kind == TargetKind.Folder)
            {
                string wcRoot = context.WcRootControl.GetWCRootDirectory();
                if (FileUtils.ArePathsEqual(target.Path, wcRoot))
                {
                    return context.Coordinator.WcRootPathState == WcPathState.Versioned;
                }
            }

            VisualStatus visualStatus = context.StatusProvider.GetStatus(target.Path).IntegralStatus;
            // Any status other than Unknown or Ignored counts as versioned.
            return visualStatus != VisualStatus.Unknown && visualStatus != VisualStatus.Ignored;
        }
    }
}

/*
 * Gives commands the working copy root as their only target, or no targets when no root is known.
 */
using PriveLix.VS.Interface;

namespace PriveLix.Core {
    public class SolutionCommandTargetProvider : ICommandTargetProvider {
        private CommandContext ctx;

        public SolutionCommandTargetProvider(CommandContext ctx) {
            this.ctx = ctx;
        }

        public Target[] GetTargets() {
            string wcRootDirectory = ctx.WcRootControl.GetWCRootDirectory();
            // With no root, the result is an empty array rather than null.
            if (wcRootDirectory == null) {
                return new Target[0];
            } else {
                // The root is read again here, and the target is marked as a folder.
                return new Target[] {
                    new Target(
                        ctx.WcRootControl.GetWCRootDirectory(),
                        TargetKind.Folder,
                        false
                    )
                };
            }
        }
    }
}

/*
 * Turns the pending changes window selection into command targets. Each selected entry is joined
 * to the working copy root directory to form a full path. It is marked as a folder if a directory
 * exists there, and as a file otherwise.
 */
using System.Collections;
using System.IO;

using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class PendingCommitsCommandTargetProvider : ICommandTargetProvider
    {
        private CommandContext ctx;
        public PendingCommitsCommandTargetProvider(CommandContext ctx)
        {
            this.ctx = ctx;
        }
        public Target[] GetTargets()
        {
            string[] pendingChanges = ctx.VisualStudio.PendingChangesWindow.GetSelection();

            ArrayList targetList = new ArrayList(pendingChanges.Length);
            foreach (string path in pendingChanges)
            {
                // Path.Combine returns the entry unchanged when it is already rooted, so absolute
                // entries are not placed under the working copy root.
                string fullname = Path.Combine(ctx.WcRootControl.GetWCRootDirectory(), path);
                targetList.Add(
                    new Target(
                                fullname,
                                Directory.Exists(fullname) ? TargetKind.Folder : TargetKind.File
                              )
                             );
            }

            return (Target[])targetList.ToArray(typeof(Target));
        }
    }
}

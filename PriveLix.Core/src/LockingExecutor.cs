/*
 * Requests SVN locks on files through LockCommand, then confirms the result by reading each file's
 * status.
 */
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class LockingExecutor
    {
        private CommandContext context;

        public LockingExecutor(CommandContext context)
        {
            this.context = context;
        }

        public bool TryToLock(params string[] fileNames)
        {
            ICommandTargetProvider targetProvider = new ParticularTargetsProvider(fileNames);

            // Success is judged afterwards from each file's SVN status rather than from this
            // command.
            new LockCommand(context, targetProvider)
            {
                SaveAll = false
            }.Exec();

            using (ManagedSVN.Client client = new ManagedSVN.Client())
            {
                // Returns false at the first file that is not locked after its path is
                // case-corrected; an empty list returns true.
                foreach (string fileName in fileNames)
                {
                    string path = FileNameCaseResolver.CorrectPath(fileName);
                    ManagedSVN.Status status = FileStatusReceiver.GetStatus(client, path);
                    if (!status.IsLocked)
                        return false;
                }
                return true;
            }
        }
    }
}

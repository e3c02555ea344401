/*
 * Excludes the chosen working-copy items from version control. Exec turns the targets into paths,
 * and Exclude walks them with one Client that is disposed when the loop ends. Each path has its
 * case corrected, then is checked. Items already deleted are logged and skipped, and unversioned
 * items are skipped with no message. Every other item gets ExcludeNode and then an ignore entry.
 * IsApplicableForTarget uses the raw text status to decide which targets the command accepts, and
 * several targets may be selected at once.
 */
using System.IO;
using ManagedSVN;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class ExcludeCommand : TargettedCommand
    {
        public ExcludeCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
            : base(ctx, targetProvider)
        {
        }

        public override void Exec()
        {
            Exclude(Target.ToPathArray(TargetProvider.GetTargets()));
        }

        protected override bool IsApplicableForTarget(Target target)
        {
            // Here the status comes from the context's status provider, while Exclude later asks
            // the client directly for each path.
            RawStatus status = Context.StatusProvider.GetStatus(target.Path).RawStatus;

            switch (status.TextStatus)
            {
                // We explicitly skip "deleted" case - can't exclude deleted items 

                case WcStatusKind.Modified:
                case WcStatusKind.Conflicted:
                case WcStatusKind.Merged:
                case WcStatusKind.Replaced:
                case WcStatusKind.Added:
                case WcStatusKind.Normal:
                case WcStatusKind.Obstructed:
                case WcStatusKind.External:
                case WcStatusKind.Incomplete:
                    return true;

                case WcStatusKind.None:
                case WcStatusKind.Missing:
                case WcStatusKind.Unversioned:
                case WcStatusKind.Deleted:
                case WcStatusKind.Ignored:
                    return false;
            }

            // Any text status not listed above ends here and rejects the target.
            return false;
        }

        protected override bool IsMultiSelectionSupported()
        {
            return true;
        }

        private void Exclude(string[] paths)
        {
            using (Client client = new Client())
            {
                foreach (string path in paths)
                {
                    // The corrected path is used for every later call in this pass, including the
                    // log message.
                    string normalizedPath = FileNameCaseResolver.CorrectPath(path);
                    Status status = FileStatusReceiver.GetStatus(client, normalizedPath);

                    // Skip removed from repository items
                    if (status.CompatTextStatus == WcStatusKind.Deleted)
                    {
                        Context.Logger.LogOutput(FileOpPrompts.AlreadyRemoved(normalizedPath, Directory.Exists(normalizedPath)));
                        continue;
                    }

                    // Skip unversioned items
                    if (!client.IsVersionedPath(normalizedPath))
                        continue;

                    client.ExcludeNode(normalizedPath);

                    // Add item to ignore list
                    if (!IgnoreManager.IsIgnored(client, normalizedPath))
                        IgnoreManager.Add(client, normalizedPath);
                }
            }
        }
    }
}

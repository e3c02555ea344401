/*
 * Acts as whichever of two commands, open or show changes, the pending-changes double-click option
 * selects, forwarding text, license, latch, status and execution to it. The option is read on
 * every call, so a changed setting takes effect at once. Show changes on a selection that is
 * entirely unversioned is intercepted: the command stays enabled, but executing it only puts a
 * message in the status bar.
 */
using System;
using PriveLix.VS.Interface;
using ManagedSVN;

namespace PriveLix.Core
{
    using PriveLix.UI;
    using PriveLix.Utils;

    public class PendingChangesDoubleClickCommand : IVisualStudioCommand
    {
        private readonly CommandContext ctx;
        private readonly ICommandTargetProvider targetProvider;
        private readonly bool isPrimaryAction;
        private readonly IVisualStudioCommand openCommand;
        private readonly IVisualStudioCommand showChangesCommand;
        private readonly IOptionsAccessor optionsAccessor;

        public PendingChangesDoubleClickCommand(CommandContext ctx, ICommandTargetProvider targetProvider, bool isPrimaryAction, OpenCommand openCommand, ShowChangesCommand showChangesCommand, IOptionsAccessor optionsAccessor)
        {
            this.ctx = ctx;
            this.targetProvider = targetProvider;
            this.isPrimaryAction = isPrimaryAction;
            this.openCommand = openCommand;
            this.showChangesCommand = showChangesCommand;
            this.optionsAccessor = optionsAccessor;
        }

        public string GetText()
        {
            return GetActiveCommand().GetText();
        }

        public bool IsLicensed()
        {
            return GetActiveCommand().IsLicensed();
        }

        public bool IsLatched()
        {
            return GetActiveCommand().IsLatched();
        }

        public CommandStatus GetStatus()
        {
            // Reported as enabled so the double click still reaches Exec, which explains why
            // nothing happens, instead of the wrapped command's own status deciding.
            if (IsRunningShowChangesForUnversionedFiles())
            {
                return CommandStatus.Enabled;
            }
            return GetActiveCommand().GetStatus();
        }

        public void Exec()
        {
            if (IsRunningShowChangesForUnversionedFiles())
            {
                ctx.VisualStudio.SetStatusText("Cannot show changes for unversioned files and folders", true);
            }
            else
            {
                GetActiveCommand().Exec();
            }
        }

        private bool IsRunningShowChangesForUnversionedFiles()
        {
            // Checking the active command first means targets are only queried when show changes
            // would run.
            return GetActiveCommand() == showChangesCommand && AreAllTargetsUnversioned();
        }

        private IVisualStudioCommand GetActiveCommand()
        {
            // isPrimaryAction picks the option's chosen command, otherwise the other one: with
            // ShowChanges selected, the primary instance runs show changes and the secondary runs
            // open; any other option value throws.
            switch (optionsAccessor.GetPendingChangesDoubleClickAction())
            {
                case PendingChangesDoubleClickAction.OpenFile:
                    return isPrimaryAction ? openCommand : showChangesCommand;
                case PendingChangesDoubleClickAction.ShowChanges:
                    return isPrimaryAction ? showChangesCommand : openCommand;
                default:
                    throw new Exception("Unknown pending changes double click action");
            }
        }

        private bool AreAllTargetsUnversioned()
        {
            Target[] targets = targetProvider.GetTargets();
            // An empty target list counts as all unversioned, since the loop never finds a
            // versioned entry.
            foreach (Target target in targets)
            {
                RawStatus rawStatus = ctx.StatusProvider.GetStatus(target.Path).RawStatus;
                if (rawStatus.NodeStatus != WcStatusKind.Unversioned)
                {
                    return false;
                }
            }
            return true;
        }
    }
}

/*
 * Commits the current diff selection or block through the quick-diff executor, for a single file
 * target.
 */
using System;
using PriveLix.VS.Interface;

namespace PriveLix.Core;

internal class QuickDiffCommitCommand : TargettedCommand
{
    private readonly IQuickDiffCommandExecutor commandExecutor;

    public QuickDiffCommitCommand(CommandContext ctx, ICommandTargetProvider targetProvider
        , IQuickDiffCommandExecutor commandExecutor) : base(ctx, targetProvider)
    {
        this.commandExecutor = commandExecutor;
    }

    /// <summary>
    /// A non-Enabled base status is passed through unchanged. An enabled command is still hidden
    /// until the executor reports that commit selection is available.
    /// </summary>
    public override CommandStatus GetStatus()
    {
        var status = base.GetStatus();
        if (status != CommandStatus.Enabled)
            return status;

        // Also hide when the DiffPane has not yet been loaded and registered the handlers
        if (!commandExecutor.IsCommitSelectionAvailable)
            return CommandStatus.Invisible;

        return CommandStatus.Enabled;
    }

    public override void Exec()
    {
        commandExecutor.CommitSelection(Context);
    }

    public override string GetText()
    {
        // The menu label follows the executor's HasSelection flag.
        return commandExecutor.HasSelection ? "Co&mmit Selection..." : "Co&mmit This Block...";
    }

    protected override bool IsApplicableForTarget(Target target)
    {
        switch (target.Kind)
        {
            case TargetKind.File:
                return true;
            case TargetKind.Folder:
                return false;
            default:
                // Any target kind other than File or Folder throws.
                throw new InvalidOperationException();
        }
    }

    protected override bool IsMultiSelectionSupported()
    {
        // Only one target is accepted at a time.
        return false;
    }
}

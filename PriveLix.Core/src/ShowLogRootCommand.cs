/*
 * Shows the TortoiseSvn log through the base single-target command under a fixed menu label.
 * Without a primary working-copy root it shows an error message box instead of running.
 */
#region Using Directives

using PriveLix.VS.Interface;

#endregion

namespace PriveLix.Core;

public class ShowLogRootCommand : TortoiseSvnVirtualSingleCommand
{
    public ShowLogRootCommand(CommandContext ctx, ICommandTargetProvider targetProvider)
        : base(ctx.TortoiseSvn.LogSync, ctx, targetProvider, true)
    {
    }

    protected override string CommandNamePattern => "Show &Log...";

    public override void Exec()
    {
        var wcRoots = Context.WcRootControl.GetWCRoots();
        if (wcRoots.PrimaryRootPath == null)
        {
            Context.UIFactory.ShowEnhancedMessageBox("This command is not available because the solution file is not under version control.\r\n\r\nPlease execute the command for a specific working copy in the Pending Changes window or Solution Explorer.",
                VsIcon.Error, "https://www.vendor.example/go/1028");
            return;
        }

        base.Exec();
    }

    /// <summary>
    /// Enabled whenever the integral working-copy root state is Versioned, and otherwise left to
    /// the base class.
    /// </summary>
    public override CommandStatus GetStatus()
    {
        if (Context.WCRootInfoProvider.IntegralWcRootState == WcPathState.Versioned)
            return CommandStatus.Enabled;
        return base.GetStatus();
    }
}

/*
 * Opens a fixed web page through Process.Start. The command is always enabled and answers false to
 * IsLicensed.
 */
#region Using Directives

using System.Diagnostics;
using PriveLix.VS.Interface;

#endregion

namespace PriveLix.Core;

public class ReportProblemCommand : VisualStudioCommand
{
    public ReportProblemCommand(CommandContext ctx) : base(ctx)
    {
    }

    public override void Exec()
    {
        Process.Start("https://www.vendor.example/go/1041");
    }

    public override CommandStatus GetStatus()
    {
        return CommandStatus.Enabled;
    }

    public override bool IsLicensed()
    {
        return false;
    }
}

/*
 * Supplies at most one command target, the primary working-copy root as a folder. When there is no
 * primary root it returns an empty array, so commands see no targets.
 */
using System;

namespace PriveLix.Core;

public class PrimaryWcRootCommandTargetProvider : ICommandTargetProvider
{
    private readonly IWcRootControl wcRootControl;
    public PrimaryWcRootCommandTargetProvider(IWcRootControl wcRootControl)
    {
        this.wcRootControl = wcRootControl;
    }

    public Target[] GetTargets()
    {
        var wcRoots = wcRootControl.GetWCRoots();
        var path = wcRoots.PrimaryRootPath;
        if (path != null)
            return new[] { new Target(path, TargetKind.Folder, true) };
        return Array.Empty<Target>();
    }
}

/*
 * Produces one folder target per working-copy root. The primary root comes first when it exists,
 * followed by each additional root in the order the roots collection yields them. When there are
 * no roots the array is empty.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace PriveLix.Core;

public class WcRootCommandTargetProvider : ICommandTargetProvider
{
    private readonly IWcRootControl wcRootControl;
    public WcRootCommandTargetProvider(IWcRootControl wcRootControl)
    {
        this.wcRootControl = wcRootControl;
    }

    public Target[] GetTargets()
    {
        var wcRoots = wcRootControl.GetWCRoots();
        var result = new List<Target>();

        var primaryRoot = wcRoots.PrimaryRoot;
        // A missing primary root is skipped, so additional roots are still returned without it.
        if (primaryRoot != null)
        {
            var primaryTarget = new Target(primaryRoot.RootPath, TargetKind.Folder, true);
            result.Add(primaryTarget); 
        }

        foreach (var additionalRoot in wcRoots.AdditionalRoots)
        {
            var target = new Target(additionalRoot.RootPath, TargetKind.Folder, true);
            result.Add(target);
        }

        return result.ToArray();
    }
}

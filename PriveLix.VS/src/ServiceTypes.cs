/*
 * Declares empty COM-visible interfaces that serve only as identities. Each one has a fixed GUID
 * and no members.
 */
using System.Runtime.InteropServices;

namespace PriveLix.VS
{
    // The service types under which the package's services are registered and looked up
    // (GetService(typeof(SX)) hands out the object that implements IX).

    [ComVisible(true), Guid("49C78AEA-3116-4CF0-9A91-BA37D1EC50B6")]
    public interface SSccProviderService
    {
    }

    /// <summary>
    /// These GUIDs identify the services, so changing one breaks every lookup made by that type.
    /// </summary>
    [ComVisible(true), Guid("464327C5-6B79-4785-93A3-AA2F1D1C5E10")]
    public interface SQuickDiffService
    {
    }

    [ComVisible(true), Guid("5E26F310-D1F5-4118-9BBA-B79CCC64188B")]
    public interface SMainMenuService
    {
    }

    [ComVisible(true), Guid("DADAD933-C5E1-4AFE-B14E-1DF459FF3E34")]
    public interface SStatusBarIconManager
    {
    }

    [ComVisible(true), Guid("2D235249-8809-4DB5-AC87-1BF3A64A44F6")]
    public interface SInternalDiffService
    {
    }

    [ComVisible(true), Guid("621EBC5A-7AA4-4461-98F2-D1A850352D18")]
    public interface SInternalMergeService
    {
    }

    [ComVisible(true), Guid("B105AD71-A828-4139-BC04-31D8DA244FC4")]
    public interface SPreviewTabService
    {
    }

    [ComVisible(true), Guid("88C4C44B-866A-464C-9C88-9B903DF124DC")]
    public interface SMetroUIThemeService
    {
    }

    /// <summary>
    /// CPSProjectTrackChangesService implements this marker together with
    /// ICPSProjectTrackChangesService, so one object serves both.
    /// </summary>
    [ComVisible(true), Guid("E60153BF-7D04-49CA-BE98-47DB8A4713F0")]
    public interface SCPSProjectTrackChangesService
    {
    }

    [ComVisible(true), Guid("18F4902A-C632-492E-BD48-F8B1AEA62CB5")]
    public interface SWorkspaceExplorerService
    {
    }
}

using PriveLix.Subversion.IPC;

namespace PriveLix.Subversion {
  /// <summary>
  /// Represents information about the working copy root that a WC path belongs to.
  /// </summary>
  /// <param name="RootPath"> The absolute path to the working copy root.</param>
  /// <param name="RequiresUpgrade">A flag indicating whether there is a need to upgrade the working copy.</param>
  /// <param name="WcFormat">The version of the working copy. Not available for older working copies, such as SVN 1.6.
  /// If the version is not available, <see langword="null"/> is assumed.
  /// </param>
  public sealed record WcRootInfo(string RootPath, bool RequiresUpgrade, WcFormat? WcFormat);
}

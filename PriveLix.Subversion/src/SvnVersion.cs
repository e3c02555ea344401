namespace PriveLix.Subversion {
  /// <summary>
  /// A decomposed version of the SVN lib's string.
  /// </summary>
  /// <param name="Major">Major version number including Subversion API compatibility.</param>
  /// <param name="Minor">Minor version number including new Subversion features.</param>
  /// <param name="Patch">Patch number, used for security and bug fixes.</param>
  /// <param name="Tag">Describes the "build".</param>
  public sealed record SvnVersion(int Major, int Minor, int Patch, string? Tag);
}

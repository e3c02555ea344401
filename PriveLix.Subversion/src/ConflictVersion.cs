namespace PriveLix.Subversion {
  /// <summary>
  /// Conflict information for each conflict that was encountered during a file merge.
  /// </summary>
  /// <param name="RepoRelPath">The repository relative path for the source file.</param>
  /// <param name="Rev">The revision number of the file.</param>
  public sealed record ConflictVersion(string RepoRelPath, int Rev);
}

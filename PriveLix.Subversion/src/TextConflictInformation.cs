namespace PriveLix.Subversion {
  /// <summary>
  /// Conflict information on a text conflict that is encountered during a file merge.
  /// </summary>
  /// <param name="BasePath">The absolute path of a temporary file that contains the text of the base file.</param>
  /// <param name="BaseVersion">The base file version of the file, if available.</param>
  /// <param name="TheirsPath">The absolute path of a temporary file that contains the text of the source file for the merge.</param>
  /// <param name="TheirsVersion">The source file version of the file, if available.</param>
  /// <param name="MinePath">The absolute path of the file, which may or may not be the same as the path of the versioned file stored in the repository.</param>
  /// <param name="MineRepoRelPath">The <see cref="VersionedFile.RepoRelPath"/> of the file.</param>
  public sealed record TextConflictInformation(string BasePath, ConflictVersion? BaseVersion, string TheirsPath, ConflictVersion? TheirsVersion, string MinePath, string MineRepoRelPath);
}

/*
 * Failure kinds for a repository URL lookup, read from GetSolutionRepositoryURLException.Reason.
 */
namespace PriveLix.VS.Interface {
  public enum GetSolutionRepositoryURLExceptionReason {
    NoUrl,
    File,
    DoesNotExist,
    Error
  }
}

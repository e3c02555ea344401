/*
 * Failure kinds for a repository URL lookup, read from GetSolutionRepositoryURLException.Reason.
 */
namespace PriveLix.VS.Interface {
  public enum GetSolutionRepositoryURLExceptionReason {
    NoUrl,
    File,
    DoesNotExist,
    Error,

    // GetSolutionContentViewModel.CheckRepositoryUrlAsync's names for the same failures (its messages say which):
    // Folder is thrown for "the repository path points to a file" (a folder is wanted), None for any other error.
    EmptyURL = NoUrl,
    Folder = File,
    NotExists = DoesNotExist,
    None = Error
  }
}

/*
 * Causes for rejecting a WcRoot, read from GetSolutionWcRootException.Reason.
 */
namespace PriveLix.VS.Interface {
  public enum GetSolutionWcRootExceptionReason {
    NoName,
    NoLocation,
    InvalidPath,
    File,
    DoesNotExist,
    NotEmpty,

    // GetSolutionContentViewModel.ValidateWcRoot's names for the same causes (its messages say which).
    EmptyName = NoName,
    EmptyLocation = NoLocation,
    InvalidWcRoot = InvalidPath,
    WcRootIsFile = File,
    WcRootParentDoesNotExist = DoesNotExist,
    WcRootIsNonEmptyDirectory = NotEmpty
  }
}

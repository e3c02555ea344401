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
    NotEmpty
  }
}

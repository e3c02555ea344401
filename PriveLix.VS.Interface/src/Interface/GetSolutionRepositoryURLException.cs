/*
 * Exception thrown when a solution's repository URL can't be obtained; Reason carries the failure
 * kind beside the message.
 */
namespace PriveLix.VS.Interface {
  using System;

  public class GetSolutionRepositoryURLException : Exception {
    public readonly GetSolutionRepositoryURLExceptionReason Reason;

    public GetSolutionRepositoryURLException(GetSolutionRepositoryURLExceptionReason reason, string message) : base(message) {
      Reason = reason;
    }
  }
}

/*
 * Exception for a rejected WcRoot when getting a solution; Reason lets callers branch on the cause
 * without parsing the message.
 */
namespace PriveLix.VS.Interface {
  using System;

  public class GetSolutionWcRootException : Exception {
    public readonly GetSolutionWcRootExceptionReason Reason;

    public GetSolutionWcRootException(GetSolutionWcRootExceptionReason reason, string message) : base(message) {
      Reason = reason;
    }
  }
}

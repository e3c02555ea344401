/*
 * Wraps an underlying exception under a fixed message saying access is forbidden.
 */
using System;

namespace PriveLix.Core {
  public class ForbiddenException : Exception {
    public ForbiddenException(Exception innerException)
      : base("Access to the specified resource is forbidden.", innerException) {
    }
  }
}

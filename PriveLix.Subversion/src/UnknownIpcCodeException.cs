using System;
using PriveLix.Subversion.IPC;

namespace PriveLix.Subversion;

/// <summary>
/// An exception that is thrown when the <see cref="SvnIpcClient"/> discovers an unknown response code from the server.
/// </summary>
public class UnknownIpcCodeException : Exception {
  public int Code { get; }

  public UnknownIpcCodeException(int code) : base($"Unknown IPC response code {code}") {
    Code = code;
  }
}

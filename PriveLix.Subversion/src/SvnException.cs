/*
 * Turns a native SVN error and its child errors into one chain of nested exceptions, so the first
 * child becomes the inner exception of the top error. Cancellation errors become
 * SvnCanceledException; all others become SvnException carrying the numeric code and optional log
 * file path.
 */
using System;
using System.Collections.Generic;
using PriveLix.Utils;

namespace PriveLix.Subversion {
  public class SvnException : Exception, IFormattableException {
    public ErrorCode ErrorCode { get; }
    
    public string? LogFilePath { get; }

    private SvnException(SvnError error, Exception? child, string? logFilePath) : this((ErrorCode)error.aprErr, error.msg, child, logFilePath) { }

    private SvnException(ErrorCode errorCode, string message, Exception? child = null, string? logFilePath = null) : base(message, child) {
      ErrorCode = errorCode;
      this.LogFilePath = logFilePath;
    }

    public static Exception Create(SvnError error, IReadOnlyList<SvnError> children, string? logFilePath) {
      Exception? e = null;
      // Walks the children backwards so each exception wraps the one after it: children [A, B]
      // give error → A → B.
      for (int w = children.Count; w > 0; w--) {
        e = Make(children[w - 1], e, logFilePath);
      }

      return Make(error, e, logFilePath);
    }

    public static Exception Create(SvnError error, params IReadOnlyList<SvnError> children) => Create(error, children, null);

    private static Exception Make(SvnError error, Exception? child, string? logFilePath) => error.aprErr switch {
      (int)SvnErrorCode.SVN_ERR_CANCELLED => new SvnCanceledException(error.msg, child, logFilePath),
      _ => new SvnException(error, child, logFilePath),
    };

    public string GetLogMessage() {
      return $"{Message} ({ErrorCode})";
    }
  }
}

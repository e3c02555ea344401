/*
 * Immutable record of one working-copy event: the affected path or URL, the action and node kind,
 * content and property states, an optional error message and a revision. The constructor copies
 * each argument into a matching read-only property.
 */
namespace PriveLix.Subversion {
  public sealed record WcNotify {
    public WcNotify(
       string? path,
       string? url,
       NotifyAction action,
       SvnNodeKind kind,
       string? errorMessage,
       NotifyState contentState,
       NotifyState propState,
       long revision) {
      Path = path;
      Url = url;
      Action = action;
      Kind = kind;
      ErrorMessage = errorMessage;
      ContentState = contentState;
      PropState = propState;
      Revision = revision;
    }

    public string? Path { get; }

    public string? Url { get; }

    public NotifyAction Action { get; }

    public SvnNodeKind Kind { get; }

    public string? ErrorMessage { get; }

    public NotifyState ContentState { get; }

    public NotifyState PropState { get; }

    public long Revision { get; }
  }
}

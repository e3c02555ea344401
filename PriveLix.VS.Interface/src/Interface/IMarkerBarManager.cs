using System.Diagnostics.CodeAnalysis;

namespace PriveLix.VS.Interface
{
  /// <summary>
  /// Signature for marker bar handlers, which receive the text view and a range given as start and
  /// stop lines.
  /// </summary>
  public delegate void MarkerBarEventHandler(ITextView textView, int startLine, int stopLine);

  public interface IMarkerBarManager
  {
    /// <summary>
    /// Handlers get the view and the line range.
    /// </summary>
    event MarkerBarEventHandler Clicked;
    void ShowMarkerBar(ITextView textView, bool show);
    void SetMarkers(ITextView textView, Marker[] markers);
    void SetStatus(ITextView textView, PathStatus status);
  }
}

/*
 * Defines the callbacks through which a marker bar reports clicks and buffer changes.
 */
namespace PriveLix.VS.Interop
{
  public interface IMarkerBarClickHandler
  {
    void OnClick(nint view, int startLine, int stopLine);
    void OnSetBuffer(nint view, nint buffer);
  }
}

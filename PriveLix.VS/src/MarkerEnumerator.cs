/*
 * Wraps the native marker enumeration for one marker type over a line and column range so it can
 * be walked with foreach. The object is its own enumerator, so a second loop resumes where the
 * first stopped unless Reset is called.
 */
using System.Collections;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.VSIP;

namespace PriveLix.VS {
  public class MarkerEnumerator : IEnumerable, IEnumerator {
    private IVsEnumLineMarkers markerEnumerator;
    private IVsTextLineMarker current;

    public MarkerEnumerator(IVsTextLines textLines, int markerType, int startLine, int startIndex, int endLine, int endIndex) {
      current = null;
      int hr = textLines.EnumMarkers(startLine, startIndex, endLine, endIndex, markerType, 0, out markerEnumerator);
      NativeMethods.ThrowOnFailure(hr);
    }

    public IEnumerator GetEnumerator() {
      return this;
    }

    public bool MoveNext() {
      // Only S_OK counts as a marker. Any other result, including the end-of-list code, ends the
      // loop, and Current is null until the first successful call.
      int hr = markerEnumerator.Next(out current);
      return hr == VSConstants.S_OK;
    }

    public void Reset() {
      int hr = markerEnumerator.Reset();
      NativeMethods.ThrowOnFailure(hr);
    }

    public object Current {
      get {
        return current;
      }
    }
  }
}

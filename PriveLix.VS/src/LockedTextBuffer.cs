/*
 * Concrete locked buffer that reads its encoding from the buffer's code page and keeps the
 * editor's line markers in step with a list of Marker values. Setting markers first invalidates
 * the existing markers of the relevant types across the whole buffer. It then creates one line
 * marker per Marker, each with its own MarkerClient, skipping any that end past the last line.
 * Full markers and incremental markers are refreshed separately.
 */
using System.Collections;
using System.Text;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using PriveLix.VS.Interface;
using PriveLix.VS.Interop;
using NativeMethods = Microsoft.VisualStudio.VSIP.NativeMethods;

namespace PriveLix.VS
{
    public class LockedTextBuffer : AbstractLockedTextBuffer
    {
        public LockedTextBuffer(AbstractTextBuffer owner, System.Threading.Thread mainThread)
            : base(owner, mainThread)
        {
        }

        protected override void DoSetMarkers(Marker[] markers)
        {
            ClearMarkers();
            int lineCount = GetLineCount();
            // MarkerTypesMapping turns a MarkerType into the registered marker type id: Added,
            // Modified and Deleted are indexed by their enum value, and incremental markers use
            // entry 3.
            int[] markerTypesMapping = Owner.TextManager.MarkerTypesMapping;
            foreach (Marker marker in markers)
            {
                switch (marker.Type)
                {
                    case MarkerType.Added:
                    case MarkerType.Modified:
                    case MarkerType.Deleted:
                        if (marker.ModifiedStop < lineCount)
                        {
                            AddMarker(markerTypesMapping[(int)marker.Type], marker);
                        }
                        break;
                }
            }
        }

        protected override void DoSetIncrementalMarkers(Marker[] markers)
        {
            ClearIncrementalMarkers();
            int lineCount = GetLineCount();
            int[] markerTypesMapping = Owner.TextManager.MarkerTypesMapping;
            foreach (Marker marker in markers)
            {
                if (marker.ModifiedStop >= lineCount)
                    continue;
                switch (marker.Type)
                {
                    case MarkerType.Incremental:
                        AddMarker(markerTypesMapping[3], marker);
                        break;
                }
            }
        }

        public override System.Text.Encoding GetEncoding()
        {
            uint encodingFlags;
            uint codePage;
            int hr = TextBufferInterop.GetEncoding(owner.TextLinesPtr, out encodingFlags, out codePage);
            NativeMethods.ThrowOnFailure(hr);
            // Encoding.GetEncoding throws when the runtime does not support the code page.
            return Encoding.GetEncoding((int)codePage);
        }

        private void ClearMarkers()
        {
            // Walks every entry of the mapping, entry 3 included, so SetMarkers also invalidates
            // incremental markers.
            foreach (int markerTypeIndex in Owner.TextManager.MarkerTypesMapping)
            {
                IEnumerable markers = GetMarkers(markerTypeIndex);
                foreach (IVsTextLineMarker marker in markers)
                {
                    marker.UnadviseClient();
                    marker.Invalidate();
                }
            }
        }

        private void ClearIncrementalMarkers()
        {
            int[] markerTypesMapping = Owner.TextManager.MarkerTypesMapping;
            int markerTypeIndex = markerTypesMapping[3];
            IEnumerable markers = GetMarkers(markerTypeIndex);
            foreach (IVsTextLineMarker marker in markers)
            {
                marker.UnadviseClient();
                marker.Invalidate();
            }
        }

        private IEnumerable GetMarkers(int markerType)
        {
            int lineCount = GetLineCount();
            int stopPos = 0;
            int lineIndex = 0;
            int stopLine = 0;
            if (lineCount > 0)
            {
                stopLine = lineCount - 1;
                int stopLineLength = GetLineLength(stopLine);
                stopPos = stopLineLength;
            }
            return new MarkerEnumerator(Owner.TextLines, markerType, lineIndex, 0, stopLine, stopPos + 1);
        }

        private void AddMarker(int markerType, Marker marker)
        {
            IVsTextMarkerClient client = new MarkerClient(Owner.TextManager, Owner, marker);
            int length = GetLineLength(marker.ModifiedStop);
            // The marker spans from column 0 of ModifiedStart to the end of ModifiedStop, so whole
            // lines are marked.
            int hr = Owner.TextLines.CreateLineMarker(markerType, marker.ModifiedStart, 0, marker.ModifiedStop, length, client, null);
            NativeMethods.ThrowOnFailure(hr);
        }
    }
}

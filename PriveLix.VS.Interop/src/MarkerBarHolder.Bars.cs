using System.Collections.Generic;
using PriveLix.VS.Interface;

namespace PriveLix.VS.Interop
{
  /// <summary>
  /// The marker bars of the classic editor views: one per registered view, holding the quick diff
  /// markers and the file status it shows, with the colours of added, changed and deleted lines.
  /// </summary>
  public partial class MarkerBarHolder
  {
      private sealed class MarkerBarState
      {
          public Marker[] Markers = new Marker[0];
          public PathStatus Status = PathStatus.None;
      }

      private readonly Dictionary<nint, MarkerBarState> markerBars = new Dictionary<nint, MarkerBarState>();

      public MarkerBarHolder(int addedColor, int changedColor, int deletedColor)
      {
          m_addedColor = addedColor;
          m_changedColor = changedColor;
          m_deletedColor = deletedColor;
      }

      public void Register(nint view)
      {
          if (!markerBars.ContainsKey(view))
              markerBars[view] = new MarkerBarState();
      }

      public void Unregister(nint view)
      {
          markerBars.Remove(view);
      }

      /// <summary>Updates the markers of a registered view; an unregistered view has no bar and is left alone.</summary>
      public void Update(nint view, Marker[] markers)
      {
          if (markerBars.TryGetValue(view, out MarkerBarState bar))
              bar.Markers = markers ?? new Marker[0];
      }

      public void UpdateStatus(nint view, PathStatus status)
      {
          if (markerBars.TryGetValue(view, out MarkerBarState bar))
              bar.Status = status;
      }

      private void ReleaseMarkerBars()
      {
          markerBars.Clear();
      }
  }
}

namespace MarkerBar
{
  /// <summary>The native marker bar's event handler, which MarkerBarHolder points at.</summary>
  public struct IEventHandler { }
}

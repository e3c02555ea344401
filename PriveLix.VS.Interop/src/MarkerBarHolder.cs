/*
 * Turns marker bar clicks and buffer assignments into the managed Click and SetBuffer events.
 * OnClick, OnSetBuffer and the raise_ methods each pass their arguments to the matching event, and
 * do nothing while no handler is attached. The class also holds native marker bar pointers and
 * three color values, and it releases the marker bars when it is disposed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace PriveLix.VS.Interop
{
  [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
  [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
  public partial class MarkerBarHolder : IDisposable, IMarkerBarClickHandler
  {
     /// <summary>
     /// Virtual, so a subclass can replace the event forwarding with its own click handling.
     /// </summary>
     public virtual void OnClick(nint view, int startLine, int stopLine) {
          if (Click != null) {
              Click(view, startLine, stopLine);
          }
      }
    
     public virtual void OnSetBuffer(nint view, nint buffer) {
          if (SetBuffer != null) {
              SetBuffer(view, buffer);
          }
      }
      public delegate void ClickHandler(nint view, int startLine, int stopLine);
      public delegate void SetBufferHandler(nint view, nint buffer);
      public event ClickHandler Click;
      public event SetBufferHandler SetBuffer;

      /// <summary>
      /// Synchronized locks on the instance for the whole call, so raises on one holder run one at
      /// a time; OnClick and OnSetBuffer take no such lock.
      /// </summary>
      [MethodImpl(MethodImplOptions.Synchronized)]
      protected void raise_Click(nint view, int startLine, int stopLine) {
          if (Click != null) {
              Click(view, startLine, stopLine);
          }
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      protected void raise_SetBuffer(nint view, nint buffer) {
          if (SetBuffer != null) {
              SetBuffer(view, buffer);
          }
      }

      private unsafe std.map* markerBarsMap;
      private unsafe MarkerBar.IEventHandler* markerBarEventHandler;

      private int m_addedColor;
      private int m_changedColor;
      private int m_deletedColor;

      /// <summary>
      /// Suppresses finalization first, so no finalizer runs for this object once the marker bars
      /// have been released here.
      /// </summary>
      public void __dtor() {
         GC.SuppressFinalize(this);
         ReleaseMarkerBars();
      }

      /// <summary>
      /// Explicit, so Dispose is reachable only through an IDisposable reference; __dtor is the
      /// public route to the same cleanup.
      /// </summary>
      void IDisposable.Dispose() {
         __dtor();
      }
   }
}

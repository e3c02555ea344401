/*
 * Connects text views to a MarkerBarHolder that keeps a marker bar for each view. Each public call
 * turns the view's native IVsTextView into a raw IUnknown pointer, passes it to the holder and
 * then releases that reference. Marker colors are read from the text manager once, at
 * construction. Clicks from the holder are raised back to subscribers as Clicked, with the view
 * wrapped in a TextView.
 */
using System;
using System.Runtime.InteropServices;
using PriveLix.UI;
using PriveLix.VS.Interface;
using PriveLix.VS.Interop;
using IVsTextView = Microsoft.VisualStudio.TextManager.Interop.IVsTextView;

// ReSharper disable InconsistentNaming
namespace PriveLix.VS
{
    public class MarkerBarManager : IMarkerBarManager, IDisposable
    {
        private readonly ITextManager textManager;
        private readonly MarkerBarHolder markerBarHolder;

        public MarkerBarManager(ITextManager textManager)
        {
            this.textManager = textManager;

            // Colors are read only here and passed to the holder by position, in the order added,
            // changed, deleted.
            int addedColor = textManager.GetMarkerColor(MarkerType.Added);
            int modifiedColor = textManager.GetMarkerColor(MarkerType.Changed);
            int conflictedColor = textManager.GetMarkerColor(MarkerType.Deleted);
            markerBarHolder = new MarkerBarHolder(addedColor, modifiedColor, conflictedColor);
            markerBarHolder.Click += OnMarkerBarClick;
            markerBarHolder.SetBuffer += OnSetBuffer;
        }

        public void Dispose()
        {
            // Unsubscribing before the holder is disposed keeps it from calling back into this
            // manager during or after teardown.
            markerBarHolder.Click -= OnMarkerBarClick;
            markerBarHolder.SetBuffer -= OnSetBuffer;
            ((IDisposable)markerBarHolder).Dispose();
        }

        public event MarkerBarEventHandler Clicked;

        public void ShowMarkerBar(ITextView textView, bool show)
        {
            IVsTextView nativeView = (IVsTextView)textView.Internal;
            // Views without a window frame are skipped, so no bar is registered or unregistered
            // for them.
            if (TextViewUtils.GetFrame(nativeView) == null)
                return;

            // GetIUnknownForObject adds a COM reference that the finally block releases, so the
            // pointer is valid only for this call unless the holder keeps its own reference.
            IntPtr pView = Marshal.GetIUnknownForObject(nativeView);
            try
            {
                if (show)
                    markerBarHolder.Register(pView);
                else
                    markerBarHolder.Unregister(pView);
            }
            finally
            {
                Marshal.Release(pView);
            }
        }

        public void SetMarkers(ITextView textView, Marker[] markers)
        {
            IVsTextView nativeView = (IVsTextView)textView.Internal;

            IntPtr pView = Marshal.GetIUnknownForObject(nativeView);
            try
            {
                markerBarHolder.Update(pView, markers);
            }
            finally
            {
                Marshal.Release(pView);
            }
        }

        public void SetStatus(ITextView textView, PathStatus status)
        {
            IVsTextView nativeView = (IVsTextView)textView.Internal;

            IntPtr pView = Marshal.GetIUnknownForObject(nativeView);
            try
            {
                markerBarHolder.UpdateStatus(pView, status);
            }
            finally
            {
                Marshal.Release(pView);
            }
        }

        private void OnMarkerBarClick(IntPtr view, int startLine, int stopLine)
        {
            // With no subscribers, the native pointer is never turned back into a managed object.
            if (Clicked != null)
            {
                // Each click wraps the returned runtime callable wrapper in a new TextView and
                // forwards the start and stop lines unchanged.
                object nativeView = Marshal.GetObjectForIUnknown(view);
                Clicked(new TextView(nativeView), startLine, stopLine);
            }
        }

        private void OnSetBuffer(IntPtr pView, IntPtr pBuffer)
        {
        }
    }
}

/*
 * Wraps a Visual Studio text buffer behind the program's own buffer interface. Every buffer change
 * is turned into start and end line numbers in the new snapshot and passed to the text manager.
 * Line-based markers and an edited area are stored through snapshot adapters. Each time one is
 * stored, it is converted into snapshot spans for WPF drawing and an event is raised. The class
 * also holds a flag for suppressing change tracking and an optional document adapter. View,
 * read-lock and undo-registry requests go to the text manager.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Operations;
using Microsoft.VisualStudio.Utilities;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    internal class TextBufferAdapter : PriveLix.VS.Interface.ITextBuffer
    {
        private readonly Microsoft.VisualStudio.Text.ITextBuffer documentBuffer;
        private TextDocumentAdapter textDocumentAdapter;
        private readonly AbstractTextManager textManager;

        /// <summary>
        /// Changes only through SuppressTrackChanges, which raises OnTrackChangesSuppressingUpdated
        /// when the value actually flips.
        /// </summary>
        private bool trackChangesSuppressed;

        /// <summary>
        /// Null means there is no edited area; CreateEditedAreaMarkers then yields an empty
        /// collection.
        /// </summary>
        private LineSpan editedArea;
        private IReadOnlyList<Marker> markers;
        /// <summary>
        /// Both WPF collections are derived data, rebuilt from the markers or the edited area each
        /// time those are set, never edited in place.
        /// </summary>
        private IReadOnlyCollection<WpfQuickDiffMarker> wpfCommonMarkers;
        private IReadOnlyCollection<WpfQuickDiffMarker> wpfIncrementalMarkers;

        public TextBufferAdapter(Microsoft.VisualStudio.Text.ITextBuffer documentBuffer, AbstractTextManager textManager)
        {
            this.trackChangesSuppressed = false;
            this.textManager = textManager;
            this.documentBuffer = documentBuffer;

            this.textDocumentAdapter = null;

            this.markers = Array.Empty<Marker>();
            this.editedArea = null;
            this.wpfCommonMarkers = Array.Empty<WpfQuickDiffMarker>();
            this.wpfIncrementalMarkers = Array.Empty<WpfQuickDiffMarker>();

            // Exposes the wrapped buffer's own property bag through the program's
            // attached-properties interface.
            this.Properties = new AttachedPropertiesAdapter(documentBuffer.Properties);

            // Subscribing here means changes are forwarded to the text manager from the moment the
            // adapter exists.
            this.documentBuffer.Changed += DocumentBuffer_Changed;
        }

        internal Microsoft.VisualStudio.Text.ITextBuffer DocumentBuffer => documentBuffer;

        public bool TrackChangesSuppressed => this.trackChangesSuppressed;

        public TextDocumentAdapter DocumentAdapter => this.textDocumentAdapter;

        public PriveLix.VS.Interface.ITextDocument Document => this.textDocumentAdapter;

        public IAttachedProperties Properties { get; }

        public event EventHandler OnMarkersUpdated;
        public event EventHandler OnIncrementalMarkersUpdated;
        public event EventHandler OnTrackChangesSuppressingUpdated;

        internal IReadOnlyList<Marker> GetMarkers(ITextSnapshot textSnapshot)
        {
            return this.markers;
        }

        /// <summary>
        /// The WPF spans are built against the snapshot passed in, so they match the text version
        /// the markers were computed from; listeners are notified only after both fields are
        /// updated.
        /// </summary>
        internal void SetMarkers(IReadOnlyList<Marker> markers, ITextSnapshot textSnapshot)
        {
            this.markers = markers;
            this.wpfCommonMarkers = CreateWpfMarkers(markers, textSnapshot);

            this.OnMarkersUpdated.InvokeSafe(this, EventArgs.Empty);
        }

        internal LineSpan GetEditedArea()
        {
            return this.editedArea;
        }

        /// <summary>
        /// A null edited area clears the incremental markers; otherwise one Modified marker covers
        /// the whole line range.
        /// </summary>
        internal void SetEditedArea(LineSpan editedArea, ITextSnapshot textSnapshot)
        {
            this.editedArea = editedArea;
            this.wpfIncrementalMarkers = CreateEditedAreaMarkers(editedArea, textSnapshot);

            this.OnIncrementalMarkersUpdated.InvokeSafe(this, EventArgs.Empty);
        }

        public IReadOnlyCollection<WpfQuickDiffMarker> GetWpfMarkers()
        {
            return this.wpfCommonMarkers;
        }

        public IReadOnlyCollection<WpfQuickDiffMarker> GetWpfIncrementalMarkers()
        {
            return this.wpfIncrementalMarkers;
        }

        /// <summary>
        /// A replacement triggers two notifications: one for where the removed text was and one for
        /// the inserted text. A pure insertion or pure deletion triggers one. All of them share one
        /// snapshot adapter for the after-change text.
        /// </summary>
        private void DocumentBuffer_Changed(object sender, TextContentChangedEventArgs e)
        {
            try
            {
                var afterChange = e.After;
                var textBufferSnapshot = new TextBufferSnapshotAdapter(this, afterChange);

                foreach (var change in e.Changes)
                {
                    if (!change.OldSpan.IsEmpty)
                    {
                        var beforeChange = e.Before;
                        var span = new SnapshotSpan(beforeChange, change.OldSpan);
                        // The old span is in before-snapshot coordinates, so it is mapped into the
                        // after snapshot; for a pure deletion it collapses to a point, giving
                        // startLine equal to endLine at the spot where text vanished.
                        var translateTo = span.TranslateTo(afterChange, SpanTrackingMode.EdgeInclusive);

                        int startLine = afterChange.GetLineNumberFromPosition(translateTo.Start.Position);
                        int endLine = afterChange.GetLineNumberFromPosition(translateTo.End.Position);

                        this.textManager.OnBufferTextChanged(this, textBufferSnapshot, startLine, endLine);
                    }

                    if (!change.NewSpan.IsEmpty)
                    {
                        int startLine = afterChange.GetLineNumberFromPosition(change.NewSpan.Start);
                        int endLine = afterChange.GetLineNumberFromPosition(change.NewSpan.End);

                        this.textManager.OnBufferTextChanged(this, textBufferSnapshot, startLine, endLine);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the text manager are logged here instead of escaping the buffer's
                // Changed event.
                Log.ReportException(ex);
            }
        }

        /// <summary>
        /// The span runs from the first character of the start line to the end of the stop line's
        /// text, excluding its line break.
        /// </summary>
        private static WpfQuickDiffMarker CreateWpfMarker(ITextSnapshot textSnapshot, Marker marker)
        {
            ITextSnapshotLine start = GetLineFromLineNumber(textSnapshot, marker.ModifiedStart);
            ITextSnapshotLine end = GetLineFromLineNumber(textSnapshot, marker.ModifiedStop);

            var span = new SnapshotSpan(start.Start, end.End);
            return new WpfQuickDiffMarker(span, marker.Type);
        }

        private static IReadOnlyCollection<WpfQuickDiffMarker> CreateWpfMarkers(IReadOnlyCollection<Marker> markers, ITextSnapshot textSnapshot)
        {
            var result = new List<WpfQuickDiffMarker>(markers.Count);

            foreach (var marker in markers)
            {
                result.Add(CreateWpfMarker(textSnapshot, marker));
            }

            return result;
        }

        private IReadOnlyCollection<WpfQuickDiffMarker> CreateEditedAreaMarkers(LineSpan editedArea, ITextSnapshot textSnapshot)
        {
            if (editedArea != null)
            {
                ITextSnapshotLine start = GetLineFromLineNumber(textSnapshot, editedArea.StartLine);
                ITextSnapshotLine end = GetLineFromLineNumber(textSnapshot, editedArea.StopLine);

                var span = new SnapshotSpan(start.Start, end.End);

                return new[] {new WpfQuickDiffMarker(span, MarkerType.Modified)};
            }

            return System.Array.Empty<WpfQuickDiffMarker>();
        }

        private static ITextSnapshotLine GetLineFromLineNumber(ITextSnapshot textSnapshot, int number)
        {
            if (number < textSnapshot.LineCount)
            {
                return textSnapshot.GetLineFromLineNumber(number);
            }

            return textSnapshot.GetLineFromLineNumber(textSnapshot.LineCount - 1);
        }

        public ITextBufferSnapshot GetCurrentSnapshot()
        {
            return new TextBufferSnapshotAdapter(this, this.documentBuffer.CurrentSnapshot);
        }

        /// <summary>
        /// Must run on the UI thread (throws otherwise); setting the same value twice raises no
        /// event.
        /// </summary>
        public void SuppressTrackChanges(bool suppress)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SuppressTrackChanges));

            if (this.trackChangesSuppressed != suppress)
            {
                this.trackChangesSuppressed = suppress;
                this.OnTrackChangesSuppressingUpdated.InvokeSafe(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Views and the read lock come from the text manager's entry for this underlying buffer,
        /// not from this adapter.
        /// </summary>
        public ITextView[] GetViews()
        {
            return this.textManager.GetBuffer(this.documentBuffer).GetViews();
        }

        public ILockedTextBuffer GetReadLock()
        {
            return this.textManager.GetBuffer(this.documentBuffer).GetReadLock();
        }

        public ITextUndoHistoryRegistry GetTextUndoHistoryRegistry()
        {
            return this.textManager.GetTextUndoHistoryRegistry();
        }

        /// <summary>
        /// Each non-null document gets a fresh adapter, even if it is the same document; the
        /// previous adapter, or null, is returned and left to the caller.
        /// </summary>
        internal TextDocumentAdapter SetDocument(Microsoft.VisualStudio.Text.ITextDocument textDocument)
        {
            var oldDocument = this.textDocumentAdapter;

            if (textDocument != null)
            {
                this.textDocumentAdapter = new TextDocumentAdapter(this, textDocument);
            }
            else
            {
                this.textDocumentAdapter = null;
            }

            return oldDocument;
        }
    }
}

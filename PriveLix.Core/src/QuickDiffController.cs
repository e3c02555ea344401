/*
 * Keeps change markers in open editor buffers up to date against each file's last committed text,
 * and runs the navigation and revert commands that act on those markers. Connect builds a chain of
 * content providers, then the updater, then the manager. It subscribes to their events and
 * invalidates every open buffer. The manager reports recomputed markers through OnMarkersChanged,
 * which writes them into the buffers. The commands read markers for the active view, and revert
 * replaces buffer lines with committed text that passes through the Subversion client's string
 * translation. Connect must run before the buffer callbacks, because those callbacks use the
 * objects it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using PriveLix.VS.Interface;
using PriveLix.Utils;
using PriveLix;
using ManagedSVN;

namespace PriveLix.Core {
    public class QuickDiffController : IQuickDiffController, IQuickDiffCommandExecutor {
        private ITextManager textManager;
        private IVisualStudio visualStudio;
        private IQuickDiffManager quickDiffManager;
        private IQuickDiffUpdater quickDiffUpdater;
        private IStatusProvider statusProvider;
        private FileContentProvider fileContentProvider;
        private BufferContentProvider bufferContentProvider;
        /// <summary>
        /// The same holder is given to the updater and locked by the document callbacks below.
        /// </summary>
        private IEditedStatusHolder editedStatusHolder;

        /// <summary>
        /// ConnectAllBuffers walks textManager's buffers and calls into quickDiffManager, so both
        /// must be assigned before the last line.
        /// </summary>
        public void Connect(ITextManager manager, IStatusProvider statusProvider, IVisualStudio visualStudio, IEditedStatusHolder editedStatusHolder) {
            this.statusProvider = statusProvider;
            bufferContentProvider = new BufferContentProvider();
            fileContentProvider = new FileContentProvider();
            this.editedStatusHolder = editedStatusHolder;
            editedStatusHolder.EditedStatusChanged += OnEditedStatusChanged;
            quickDiffUpdater = new QuickDiffUpdater(bufferContentProvider, fileContentProvider, editedStatusHolder, statusProvider);
            quickDiffManager = new QuickDiffManager(quickDiffUpdater);
            quickDiffManager.MarkersChanged += OnMarkersChanged;
            quickDiffManager.Connect();
            textManager = manager;
            this.visualStudio = visualStudio;
            ConnectAllBuffers();
        }

        /// <summary>
        /// DisconnectAllBuffers clears markers through textManager, so textManager is set to null
        /// only after it runs. After this, the guarded members report nothing connected.
        /// </summary>
        public void Disconnect() {
            quickDiffManager.MarkersChanged -= OnMarkersChanged;
            quickDiffManager.Disconnect();
            quickDiffManager = null;
            quickDiffUpdater = null;
            fileContentProvider = null;
            bufferContentProvider = null;
            statusProvider = null;
            editedStatusHolder.EditedStatusChanged -= OnEditedStatusChanged;
            editedStatusHolder = null;
            DisconnectAllBuffers();
            textManager = null;
        }

        public event EditedStatusChangedEventHandler EditedStatusChanged;

        /// <summary>
        /// Turns off the buffer's own change tracking while the add-in marks changes.
        /// DisconnectAllBuffers turns it back on.
        /// </summary>
        public void BufferCreated(ITextBuffer textBuffer) {
            quickDiffManager.OnBufferCreated(textBuffer);
            textBuffer.SuppressTrackChanges(true);
        }

        public void BufferDestroyed(ITextBuffer textBuffer) {
            quickDiffUpdater.Cleanup(textBuffer);
        }

        /// <summary>
        /// Only buffers backed by a file on disk are re-diffed. The read lock is released before
        /// invalidation starts.
        /// </summary>
        public void BufferChanged(ITextBuffer textBuffer, int startLine, int stopLine) {
            bool isDiskFile;
            using (ILockedTextBuffer lockedBuffer = textBuffer.GetReadLock()) {
                isDiskFile = lockedBuffer.IsDiskFile();
            }
            if (isDiskFile) {
                InvalidateBuffer(textBuffer, startLine, stopLine);
            }
        }

        /// <summary>
        /// A view's buffer is registered with the manager as well, which covers buffers that were
        /// not reported through BufferCreated.
        /// </summary>
        public void ViewCreated(ITextView textView) {
            ITextBuffer buffer = textManager.GetBufferForView(textView);
            quickDiffManager.OnBufferCreated(buffer);
        }

        public void ViewDestroyed(ITextView textView) {
        }

        void InvalidateBuffer(ITextBuffer textBuffer) {
            quickDiffManager.InvalidateBuffer(textBuffer);
        }

        void InvalidateBuffer(ITextBuffer textBuffer, int startLine, int stopLine) {
            quickDiffManager.InvalidateBuffer(textBuffer, startLine, stopLine);
        }

        void ConnectAllBuffers() {
            foreach (ITextBuffer buffer in textManager.GetBuffers()) {
                buffer.SuppressTrackChanges(true);
                InvalidateBuffer(buffer);
            }
        }

        void DisconnectAllBuffers() {
            foreach (ITextBuffer buffer in textManager.GetBuffers()) {
                buffer.SuppressTrackChanges(false);
                try {
                    using (ILockedTextBuffer lockedBuffer = buffer.GetReadLock()) {
                        // An empty array removes all markers the add-in placed. A failure on one
                        // buffer is logged and the loop moves on.
                        lockedBuffer.SetMarkers(new Marker[0]);
                    }
                } catch (Exception ex) {
                    Log.ReportException(ex);
                }
            }
        }

        public void Invalidate() {
            foreach (ITextBuffer buffer in textManager.GetBuffers()) {
                InvalidateBuffer(buffer);
            }
        }

        /// <summary>
        /// With fullRefresh every buffer is invalidated and paths is ignored. Otherwise the paths
        /// become keys of a case-insensitive set whose values are unused, so duplicates collapse
        /// and "C:\A\x.cs" matches a buffer at "c:\a\X.CS" after normalization. Each buffer's path
        /// is read under its lock, and invalidation runs after the lock is released.
        /// </summary>
        public void InvalidatePaths(string[] paths, bool fullRefresh) {
            if (fullRefresh) {
                Invalidate();
                return;
            }
            CaseInsensitiveHashtable normalizedPaths = new CaseInsensitiveHashtable();
            foreach (string path in paths) {
                normalizedPaths[FileUtils.NormalizePath(path)] = null;
            }
            foreach (ITextBuffer buffer in textManager.GetBuffers()) {
                bool matches = false;
                using (ILockedTextBuffer lockedBuffer = buffer.GetReadLock()) {
                    if (normalizedPaths.ContainsKey(FileUtils.NormalizePath(lockedBuffer.GetDocumentPath()))) {
                        matches = true;
                    }
                }
                if (matches) {
                    InvalidateBuffer(buffer);
                }
            }
        }

        /// <summary>
        /// Returns Unknown before Connect or after Disconnect, when the updater is null.
        /// </summary>
        public EditedStatus IsFileEdited(string path) {
            if (quickDiffUpdater == null) {
                return EditedStatus.Unknown;
            }
            return quickDiffUpdater.IsFileEdited(path);
        }

        /// <summary>
        /// Locking the holder serializes this update with other code that locks the same object.
        /// The call does nothing when not connected.
        /// </summary>
        public void OnDocDirtyChanged(string docFileName, bool dirty) {
            if (editedStatusHolder != null) {
                lock (editedStatusHolder) {
                    editedStatusHolder.MarkAsDirty(docFileName, dirty);
                }
            }
        }

        public void OnDocClosed(string docFileName) {
            if (editedStatusHolder != null) {
                lock (editedStatusHolder) {
                    editedStatusHolder.Cleanup(docFileName);
                }
            }
        }

        /// <summary>
        /// When incremental is true the buffer gets only the manager's incremental markers;
        /// otherwise its full marker set is replaced. Each buffer is wrapped in its own try, so one
        /// failing buffer does not stop the others from updating.
        /// </summary>
        void OnMarkersChanged(ITextBuffer[] buffers, bool incremental) {
            foreach (ITextBuffer buffer in buffers) {
                try {
                    using (ILockedTextBuffer lockedBuffer = buffer.GetReadLock()) {
                        if (incremental) {
                            lockedBuffer.SetIncrementalMarkers(quickDiffManager.GetIncrementalMarkers(buffer));
                        } else {
                            lockedBuffer.SetMarkers(quickDiffManager.GetMarkers(buffer));
                        }
                    }
                } catch (Exception ex) {
                    Log.ReportException(ex);
                }
            }
        }

        void OnEditedStatusChanged(params string[] paths) {
            // The delegate is copied to a local so that a handler removed between the null check
            // and the call cannot cause a call through null.
            EditedStatusChangedEventHandler handler = EditedStatusChanged;
            if (handler != null) {
                handler(paths);
            }
        }

        /// <summary>
        /// True only when connected, a view is active, and that view has a buffer.
        /// </summary>
        public bool IsGoToAvailable {
            get {
                if (textManager == null) {
                    return false;
                }
                ITextView textView = textManager.GetActiveView();
                if (textView == null) {
                    return false;
                }
                return IsGoToAvailableForTextView(textView);
            }
        }

        public void GoToNextMarker() {
            GoToMarker(true);
        }

        public void GoToPreviousMarker() {
            GoToMarker(false);
        }

        public void GoToFirstActualMarker(ITextView textView) {
            if (textManager == null) {
                return;
            }
            if (!IsGoToAvailableForTextView(textView)) {
                return;
            }
            ITextBuffer buffer = textManager.GetBufferForView(textView);
            if (buffer == null) {
                return;
            }
            Marker[] markers = quickDiffManager.GetActualMarkers(buffer);
            if (markers.Length > 0) {
                Marker first = markers[0];
                LocateMarkerInTextView(textView, first.ModifiedStart, first.ModifiedStop);
                return;
            }
            LocateMarkerInTextView(textView, 0, 0);
        }

        /// <summary>
        /// Uses the full marker set from the caret line. On success it clears the status bar;
        /// otherwise it reports that no block lies in the chosen direction.
        /// </summary>
        void GoToMarker(bool forward) {
            if (!IsGoToAvailable) {
                return;
            }
            ITextView textView;
            ITextBuffer buffer = GetCurrentBuffer(out textView);
            if (buffer == null) {
                return;
            }
            TextPosition caret = textManager.GetCaretPosition(textView);
            Marker[] markers = quickDiffManager.GetMarkers(buffer);
            int startLine, endLine;
            TextPosition newCaret;
            if (CalculateGoToPosition(forward, markers, caret, out startLine, out endLine, out newCaret)) {
                LocateMarkerInTextView(textView, startLine, endLine);
                visualStudio.SetStatusText(string.Empty, false);
                return;
            }
            if (forward) {
                visualStudio.SetStatusText("There are no more differences below", true);
                return;
            }
            visualStudio.SetStatusText("There are no more differences above", true);
        }

        bool IsGoToAvailableForTextView(ITextView textView) {
            ITextBuffer buffer = textManager.GetBufferForView(textView);
            return buffer != null;
        }

        /// <summary>
        /// The lines are scrolled into view and the view is activated before the caret moves to
        /// column 0 of the block's first line.
        /// </summary>
        void LocateMarkerInTextView(ITextView textView, int startLine, int endLine) {
            textManager.EnsureLinesVisible(textView, startLine, endLine);
            textManager.ActivateView(textView);
            textManager.NavigateToLineAndColumn(textView, startLine, 0);
        }

        public static bool CalculateGoToPosition(bool forward, Marker[] markers, TextPosition currentCaret, out int startLine, out int endLine, out TextPosition newCaret) {
            IEnumerable sequence = forward ? (IEnumerable)markers : new ReverseIterator(markers);
            foreach (Marker marker in sequence) {
                if (forward && marker.ModifiedStart > currentCaret.Line || !forward && marker.ModifiedStop < currentCaret.Line) {
                    startLine = marker.ModifiedStart;
                    endLine = marker.ModifiedStop;
                    newCaret = new TextPosition(marker.ModifiedStart, 0);
                    return true;
                }
            }
            // On failure the line outputs are 0 and newCaret is null.
            startLine = endLine = 0;
            newCaret = null;
            return false;
        }

        /// <summary>
        /// This is queried to set command state, so any exception is logged and makes the command
        /// unavailable rather than propagating.
        /// </summary>
        public bool IsRevertAvailable {
            get {
                try {
                    ITextView textView;
                    ITextBuffer buffer = GetCurrentBuffer(out textView);
                    if (buffer == null) {
                        return false;
                    }
                    Marker[] markers = quickDiffManager.GetMarkers(buffer);
                    markers = FindMarkersUnderSelection(textView, markers);
                    return markers.Length != 0;
                } catch (Exception ex) {
                    Log.ReportException(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Reverts the actual, non-Unchanged markers touched by the selection or the caret line.
        /// Files whose committed text is empty are refused with a status message. All replacements
        /// share one compound action named "Revert changes", so a single undo restores them.
        /// </summary>
        public void RevertChangedBlock() {
            ITextView textView;
            ITextBuffer buffer = GetCurrentBuffer(out textView);
            if (buffer == null) {
                return;
            }
            Marker[] actualMarkers = quickDiffManager.GetActualMarkers(buffer);
            Marker[] selectedMarkers = FindMarkersUnderSelection(textView, actualMarkers);
            if (selectedMarkers.Length == 0) {
                return;
            }
            using (ILockedTextBuffer lockedBuffer = buffer.GetReadLock()) {
                string documentPath = lockedBuffer.GetDocumentPath();
                if (statusProvider.HasEmptyPristineFile(documentPath, false)) {
                    visualStudio.SetStatusText("Revert is unavailable for newly added files: there is no revert base", true);
                    return;
                }
                using (lockedBuffer.OpenCompoundAction("Revert changes")) {
                    using (ManagedSVN.Client client = new ManagedSVN.Client()) {
                        RevertMarkers(client, lockedBuffer, selectedMarkers);
                    }
                }
            }
        }

        /// <summary>
        /// Markers are applied in array order, and each replacement shifts the lines below it.
        /// lineOffset holds the total shift, and a copy of each marker moves its modified range by
        /// that amount. For example, reverting Added 2-4 gives -3, so a later marker at 10-11 is
        /// replaced at 7-8. At the first read-only span the loop stops, and the blocks already
        /// reverted stay changed.
        /// </summary>
        void RevertMarkers(ManagedSVN.Client client, ILockedTextBuffer lockedTextBuffer, Marker[] markers) {
            TranslationParams translationParams = client.GetTranslateStringsParams(lockedTextBuffer.GetDocumentPath());
            int lineOffset = 0;
            foreach (Marker original in markers) {
                Marker marker = new Marker(original.Type, original.ModifiedStart + lineOffset, original.ModifiedStop + lineOffset, original.OriginalStart, original.OriginalStop, original.OriginalText);
                TextPosition start, stop;
                CalculateReplaceSpan(lockedTextBuffer, marker, out start, out stop);
                string text = BuildOriginalText(client, translationParams, marker.OriginalText);
                if (!lockedTextBuffer.CanReplaceLines(start.Line, start.Column, stop.Line, stop.Column, text.Length)) {
                    visualStudio.SetStatusText("Cannot currently modify this text in the editor. It is read-only", true);
                    break;
                }
                lockedTextBuffer.ReplaceTextLines(start.Line, start.Column, stop.Line, stop.Column, text);
                lineOffset += CalculateLineCountChange(marker);
            }
        }

        /// <summary>
        /// Any marker at all enables whole-file revert. Errors are logged and treated as
        /// unavailable.
        /// </summary>
        public bool IsRevertAllFileAvailable {
            get {
                try {
                    ITextView textView;
                    ITextBuffer buffer = GetCurrentBuffer(out textView);
                    if (buffer == null) {
                        return false;
                    }
                    return quickDiffManager.GetMarkers(buffer).Length > 0;
                } catch (Exception ex) {
                    Log.ReportException(ex);
                    return false;
                }
            }
        }

        public void RevertAllFile() {
            ITextView textView;
            ITextBuffer buffer = GetCurrentBuffer(out textView);
            if (buffer == null) {
                return;
            }
            using (ILockedTextBuffer lockedBuffer = buffer.GetReadLock()) {
                string documentPath = lockedBuffer.GetDocumentPath();
                Encoding encoding = lockedBuffer.GetEncoding();
                if (statusProvider.HasEmptyPristineFile(documentPath, false)) {
                    visualStudio.SetStatusText("Revert is unavailable for newly added files: there is no revert base", true);
                    return;
                }
                string originalText = GetOriginalFileText(documentPath, encoding);
                int lineCount = lockedBuffer.GetLineCount();
                int lastLineLength = lockedBuffer.GetLineLength(lineCount - 1);
                if (!lockedBuffer.CanReplaceLines(0, 0, lineCount - 1, lastLineLength, originalText.Length)) {
                    visualStudio.SetStatusText("Cannot currently modify this text in the editor. It is read-only", true);
                    return;
                }
                using (lockedBuffer.OpenCompoundAction("Revert whole file")) {
                    lockedBuffer.ReplaceTextLines(0, 0, lineCount - 1, lastLineLength, originalText);
                }
            }
        }

        /// <summary>
        /// A selection counts only when its start and end positions differ.
        /// </summary>
        public bool HasSelection {
            get {
                ITextView textView;
                ITextBuffer buffer = GetCurrentBuffer(out textView);
                if (buffer == null) {
                    return false;
                }
                TextPosition start, end;
                textManager.GetSelection(textView, out start, out end);
                return !start.Equals(end);
            }
        }

        /// <summary>
        /// A block can be committed where one can be reverted: a change under the selection or the caret line.
        /// </summary>
        public bool IsCommitSelectionAvailable {
            get { return IsRevertAvailable; }
        }

        /// <summary>
        /// Quick Commit: the file's text with the changes under the selection (or the caret line), and the committed
        /// text of its other blocks, is shown beside the committed text; on Commit the worker commits that text and
        /// the working file keeps all its changes. As around the other modal commands, automatic status updates
        /// pause meanwhile and the quick diff is rebuilt afterwards.
        /// </summary>
        public void CommitSelection(CommandContext context) {
            ITextView textView;
            ITextBuffer buffer = GetCurrentBuffer(out textView);
            if (buffer == null) {
                return;
            }
            LineSpan selection = GetSelectedLines(textView);
            Marker[] markers = quickDiffManager.GetActualMarkers(buffer);

            string path, originalText, modifiedText, wcRoot;
            Encoding encoding;
            PriveLix.Subversion.SvnPathUrls wcRootUrls;
            ProjectProperties projectProperties;
            using (PriveLix.Subversion.SvnClient client = new PriveLix.Subversion.SvnClient()) {
                using (ILockedTextBuffer lockedBuffer = buffer.GetReadLock()) {
                    path = lockedBuffer.GetDocumentPath();
                    encoding = lockedBuffer.GetEncoding();
                    ITextBufferSnapshot snapshot = buffer.GetCurrentSnapshot();
                    PriveLix.Subversion.TranslationParams translationParams = client.GetTranslateStringsParams(path);
                    originalText = QuickDiffUtils.GetOriginalText(snapshot, markers, client, translationParams);
                    modifiedText = QuickDiffUtils.GetModifiedText(snapshot, markers, selection, client, translationParams);
                }
                wcRoot = client.GetWcRoot(path).RootPath;
                wcRootUrls = client.GetPathUrls(wcRoot);
                projectProperties = new ProjectProperties(client.GetPropertyList(path, true));
            }

            ModalOperationWrapper.Run(() => {
                QuickCommitViewModel viewModel = new QuickCommitViewModel(context, path, modifiedText, encoding, wcRoot, wcRootUrls.Url, wcRootUrls.RepoRoot, projectProperties);
                try {
                    using (IQuickCommitView view = context.UIFactory.CreateQuickCommitView(viewModel, path, textView, originalText, modifiedText)) {
                        view.ShowModal();
                    }
                } finally {
                    viewModel.Dispose();
                }
            }, context.VisualStudio, context.Coordinator, context.InternalDiffController, context.InternalDiffCommandExecutor, false);
        }

        public int? MapLineToOriginal(ITextBuffer textBuffer, int line, System.Threading.CancellationToken cancellationToken) {
            if (quickDiffManager == null || textBuffer == null) {
                return null;
            }
            return QuickDiffLineMapper.MapLineToOriginal(line, quickDiffManager.GetMarkers(textBuffer));
        }

        /// <summary>
        /// The committed lines are read in the document's encoding, then each line is translated
        /// and joined with its own line ending.
        /// </summary>
        string GetOriginalFileText(string documentPath, Encoding documentEncoding) {
            using (ManagedSVN.Client client = new ManagedSVN.Client()) {
                TranslationParams translationParams = client.GetTranslateStringsParams(documentPath);
                LineData[] lines = fileContentProvider.GetPristineContent(client, documentPath, documentEncoding);
                return BuildOriginalText(client, translationParams, lines);
            }
        }

        /// <summary>
        /// The out view is set to null first, so callers always receive a defined value even when
        /// the buffer is null.
        /// </summary>
        ITextBuffer GetCurrentBuffer(out ITextView textView) {
            textView = null;
            if (textManager == null) {
                return null;
            }
            textView = textManager.GetActiveView();
            if (textView == null) {
                return null;
            }
            return textManager.GetBufferForView(textView);
        }

        /// <summary>
        /// With no selection, the range is just the caret line. A marker is taken if its start
        /// falls in the range, its end falls in the range, or it covers the whole range. For
        /// example, selection 4-6 takes marker 2-8 by the third test. Unchanged markers are never
        /// returned.
        /// </summary>
        Marker[] FindMarkersUnderSelection(ITextView textView, Marker[] markers) {
            List<Marker> result = new List<Marker>();
            LineSpan selection = GetSelectedLines(textView);
            int firstLine = selection.StartLine, lastLine = selection.StopLine;
            foreach (Marker marker in markers) {
                if (marker.Type != MarkerType.Unchanged) {
                    if (firstLine <= marker.ModifiedStart && marker.ModifiedStart <= lastLine
                        || firstLine <= marker.ModifiedStop && marker.ModifiedStop <= lastLine
                        || marker.ModifiedStart <= firstLine && lastLine <= marker.ModifiedStop) {
                        result.Add(marker);
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// The selected lines, or the caret line when nothing is selected.
        /// </summary>
        LineSpan GetSelectedLines(ITextView textView) {
            TextPosition selectionStart, selectionEnd;
            textManager.GetSelection(textView, out selectionStart, out selectionEnd);
            if (selectionStart.Equals(selectionEnd)) {
                selectionStart = selectionEnd = textManager.GetCaretPosition(textView);
            }
            return new LineSpan(selectionStart.Line, selectionEnd.Line);
        }

        /// <summary>
        /// Added and Modified blocks span from their first line to the start of the following line,
        /// so the final line break is replaced too. A block on the buffer's last line has no
        /// following line, so it ends at that line's length. Deleted blocks use an empty span at
        /// ModifiedStart, so the original lines are inserted before that line. Other types get an
        /// empty span at 0,0.
        /// </summary>
        static void CalculateReplaceSpan(ILockedTextBuffer lockedTextBuffer, Marker marker, out TextPosition start, out TextPosition stop) {
            switch (marker.Type) {
            case MarkerType.Added:
            case MarkerType.Modified:
                start = new TextPosition(marker.ModifiedStart, 0);
                if (marker.ModifiedStop + 1 == lockedTextBuffer.GetLineCount()) {
                    stop = new TextPosition(marker.ModifiedStop, lockedTextBuffer.GetLineLength(marker.ModifiedStop));
                    return;
                }
                stop = new TextPosition(marker.ModifiedStop + 1, 0);
                return;
            case MarkerType.Deleted:
                start = new TextPosition(marker.ModifiedStart, 0);
                stop = new TextPosition(marker.ModifiedStart, 0);
                return;
            default:
                start = new TextPosition(0, 0);
                stop = new TextPosition(0, 0);
                return;
            }
        }

        /// <summary>
        /// The result is the number of lines gained by reverting the block. For Added 2-4 the
        /// result is -3. For Modified with original 5-6 and modified 5-8 it is 1-3 = -2. For
        /// Deleted with original 3-5 it is +3.
        /// </summary>
        static int CalculateLineCountChange(Marker marker) {
            switch (marker.Type) {
            case MarkerType.Added:
                return -(marker.ModifiedStop - marker.ModifiedStart + 1);
            case MarkerType.Modified:
                return marker.OriginalStop - marker.OriginalStart - (marker.ModifiedStop - marker.ModifiedStart);
            case MarkerType.Deleted:
                return marker.OriginalStop - marker.OriginalStart + 1;
            default:
                return 0;
            }
        }

        /// <summary>
        /// Each element already ends with its own line ending, so the translated lines are joined
        /// with no separator.
        /// </summary>
        static string BuildOriginalText(ManagedSVN.Client client, TranslationParams translationParams, LineData[] lines) {
            string[] lineArray = BuildLinesArray(lines);
            lineArray = client.TranslateStrings(lineArray, true, translationParams);
            return string.Join(string.Empty, lineArray);
        }

        static string[] BuildLinesArray(LineData[] lines) {
            string[] result = new string[lines.Length];
            for (int i = 0; i < lines.Length; i++) {
                result[i] = lines[i].Text + GetEolString(lines[i].EolType);
            }
            return result;
        }

        /// <summary>
        /// None and Eof, like unknown values, add nothing, so a last line without a terminator
        /// stays without one.
        /// </summary>
        static string GetEolString(EolType eol) {
            switch (eol) {
            case EolType.CrLf:
                return "\r\n";
            case EolType.Cr:
                return "\r";
            case EolType.Lf:
                return "\n";
            case EolType.LineSeparator:
                return "\u2028";
            case EolType.ParagraphSeparator:
                return "\u2029";
            case EolType.None:
            case EolType.Eof:
                return string.Empty;
            default:
                return string.Empty;
            }
        }
    }
}

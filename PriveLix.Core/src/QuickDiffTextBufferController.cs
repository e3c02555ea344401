/*
 * Keeps one text buffer's quick-diff result, which is a set of line markers against the Subversion
 * text base, and applies it to the editor. Connect and the InvalidateBuffer overloads only mark
 * the cached state stale, widen the edited line span, and return a schedule hint. ProcessAsync
 * later recomputes on the current snapshot through BuildQuickDiffStateAsync, which gathers inputs
 * in MakeQuickDiffProcessArgs and returns the previous state when those inputs compare equal. A
 * changed state is stored, its edited flag is forwarded to the edited-status holder, and its
 * markers are set on the snapshot.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using PriveLix.Subversion;

namespace PriveLix.Core;

class QuickDiffTextBufferController {
    /// <summary>
    /// Holds every input that affects the markers, so an unchanged buffer and file can reuse the
    /// last result instead of diffing again.
    /// </summary>
    private sealed record QuickDiffProcessArgs {
        public ITextBufferSnapshot TextBufferSnapshot { get; init; }
        public string DocumentPath { get; init; }
        public Encoding DocumentEncoding { get; init; }
        public int Revision { get; init; }
        public bool HasEmptyPristineFile { get; init; }
        public string KeywordsProp { get; init; }
        public bool CompareEol { get; init; }

        public QuickDiffProcessArgs(ITextBufferSnapshot TextBufferSnapshot, string DocumentPath, Encoding DocumentEncoding, int Revision, bool HasEmptyPristineFile, string KeywordsProp, bool CompareEol) {
            this.TextBufferSnapshot = TextBufferSnapshot;
            this.DocumentPath = DocumentPath;
            this.DocumentEncoding = DocumentEncoding;
            this.Revision = Revision;
            this.HasEmptyPristineFile = HasEmptyPristineFile;
            this.KeywordsProp = KeywordsProp;
            this.CompareEol = CompareEol;
        }

        /// <summary>
        /// Replaces the record's generated equality: snapshots match by Version rather than by
        /// object, and the encoding by reference. Two snapshot objects of the same version
        /// therefore count as equal, and GetHashCode combines the same seven values.
        /// </summary>
        public bool Equals(QuickDiffProcessArgs other) {
            if (ReferenceEquals(this, other)) {
                return true;
            }

            return other is not null
                && TextBufferSnapshot.Version == other.TextBufferSnapshot.Version
                && DocumentPath == other.DocumentPath
                && ReferenceEquals(DocumentEncoding, other.DocumentEncoding)
                && Revision == other.Revision
                && HasEmptyPristineFile == other.HasEmptyPristineFile
                && KeywordsProp == other.KeywordsProp
                && CompareEol == other.CompareEol;
        }

        public override int GetHashCode() {
            return HashCode.Combine(TextBufferSnapshot.Version, DocumentPath, DocumentEncoding, Revision, HasEmptyPristineFile, KeywordsProp, CompareEol);
        }
    }

    private record EditedState {
        public string DocumentPath { get; init; }
        public bool Edited { get; init; }

        public EditedState(string DocumentPath, bool Edited) {
            this.DocumentPath = DocumentPath;
            this.Edited = Edited;
        }
    }

    private record QuickDiffState {
        public QuickDiffProcessArgs ProcessArgs { get; init; }
        public IReadOnlyList<Marker> Markers { get; init; }
        public EditedState EditedState { get; init; }

        public QuickDiffState(QuickDiffProcessArgs ProcessArgs, IReadOnlyList<Marker> Markers, EditedState EditedState) {
            this.ProcessArgs = ProcessArgs;
            this.Markers = Markers;
            this.EditedState = EditedState;
        }
    }

    /// <summary>
    /// Remembers the last edited state reported to the holder, so the holder is only called when
    /// that state changes.
    /// </summary>
    private class EditedStateHelper {
        readonly IEditedStatusHolder editedHolder;

        EditedState editedState;

        public EditedStateHelper(IEditedStatusHolder editedHolder) {
            this.editedHolder = editedHolder;
            this.editedState = null;
        }

        /// <summary>
        /// Records compare by value, so an equal state makes no call. For the same path only the
        /// flag is updated; otherwise the old path is cleared with null before the new one is
        /// reported. Example: old ("a.cs", true) and new ("b.cs", false) give MarkAsEdited("a.cs",
        /// null) and then ("b.cs", false).
        /// </summary>
        public void SetEditedState(EditedState newEditedState) {
            var oldEditedState = editedState;
            if (oldEditedState != newEditedState) {
                if (oldEditedState != null && newEditedState != null && oldEditedState.DocumentPath == newEditedState.DocumentPath) {
                    editedHolder.MarkAsEdited(newEditedState.DocumentPath, newEditedState.Edited);
                }
                else {
                    if (oldEditedState != null) {
                        editedHolder.MarkAsEdited(oldEditedState.DocumentPath, null);
                    }

                    if (newEditedState != null) {
                        editedHolder.MarkAsEdited(newEditedState.DocumentPath, newEditedState.Edited);
                    }
                }

                editedState = newEditedState;
            }
        }
    }

    /// <summary>
    /// Uses volatile reads and writes so the cached state can be read from other threads; IsActual
    /// stays false from Invalidate until the next SetValue.
    /// </summary>
    class QuickDiffStateHolder {
        QuickDiffState value;
        bool isActual;

        public QuickDiffState Value => Volatile.Read(ref value);

        public bool IsActual => Volatile.Read(ref isActual);

        public QuickDiffStateHolder(QuickDiffState value, bool isActual) {
            this.value = value;
            this.isActual = isActual;
        }

        /// <summary>
        /// The value is written before the flag, so a reader that sees IsActual true also sees the
        /// state it refers to.
        /// </summary>
        public void SetValue(QuickDiffState state) {
            Volatile.Write(ref value, state);
            Volatile.Write(ref isActual, true);
        }

        public void Invalidate() {
            Volatile.Write(ref isActual, false);
        }
    }

    private readonly EditedStateHelper editedStateHelper;
    private readonly IStatusProvider statusProvider;
    private readonly ITextBuffer textBuffer;

    private readonly QuickDiffStateHolder quickDiffState;

    public QuickDiffTextBufferController(IEditedStatusHolder editedHolder, IStatusProvider statusProvider, ITextBuffer textBuffer) {
        this.editedStateHelper = new EditedStateHelper(editedHolder);
        this.statusProvider = statusProvider;
        this.textBuffer = textBuffer;

        // Starts with no state but flagged actual; GetActualMarkersAsync still rebuilds because
        // the state is null.
        this.quickDiffState = new QuickDiffStateHolder(null, true);
    }

    /// <summary>
    /// Turns off the buffer's own change tracking while connected, which Disconnect turns back on.
    /// It also marks the state stale, and a new document asks for an immediate update.
    /// </summary>
    public QuickDiffUpdaterSchedule Connect(bool isNewDocument) {
        textBuffer.SuppressTrackChanges(true);

        quickDiffState.Invalidate();

        return isNewDocument ? QuickDiffUpdaterSchedule.Immediate : QuickDiffUpdaterSchedule.Normal;
    }

    /// <summary>
    /// Clears the edited mark first, then restores tracking and removes markers and the edited
    /// area; exceptions here are logged, not rethrown.
    /// </summary>
    public void Disconnect() {
        editedStateHelper.SetEditedState(null);

        try {
            textBuffer.SuppressTrackChanges(false);
            var textBufferSnapshot = textBuffer.GetCurrentSnapshot();
            textBufferSnapshot.SetMarkers(Array.Empty<Marker>());
            textBufferSnapshot.SetEditedArea(null);
        }
        catch (Exception ex) {
            Log.ReportException(ex);
        }
    }

    public QuickDiffUpdaterSchedule InvalidateBuffer() {
        quickDiffState.Invalidate();
        return QuickDiffUpdaterSchedule.Normal;
    }

    /// <summary>
    /// Merges the changed lines into the snapshot's edited area by taking the lower start and the
    /// higher stop. Example: area 10–20 and change 5–12 give 5–20. With no cached state nothing is
    /// tracked, so None is returned.
    /// </summary>
    public QuickDiffUpdaterSchedule InvalidateBuffer(ITextBufferSnapshot textBufferSnapshot, int startLine, int stopLine) {
        var oldQuickDiffState = quickDiffState.Value;
        if (oldQuickDiffState != null) {
            var oldEditedArea = textBufferSnapshot.GetEditedArea();
            if (oldEditedArea == null) {
                textBufferSnapshot.SetEditedArea(new LineSpan(startLine, stopLine));
            }
            else {
                var newEditedArea = new LineSpan(Math.Min(oldEditedArea.StartLine, startLine), Math.Max(oldEditedArea.StopLine, stopLine));
                if (newEditedArea != oldEditedArea) {
                    textBufferSnapshot.SetEditedArea(newEditedArea);
                }
            }

            quickDiffState.Invalidate();
            return QuickDiffUpdaterSchedule.Normal;
        }

        return QuickDiffUpdaterSchedule.None;
    }

    public async Task ProcessAsync(SvnAuthCallbacks authCallbacks, CancellationToken cancellationToken) {
        // The snapshot is taken before the rebuild so the markers are set on the same snapshot
        // that was diffed.
        var textBufferSnapshot = textBuffer.GetCurrentSnapshot();

        QuickDiffState oldQuickDiffState = quickDiffState.Value;
        var quickDiffResult = await BuildQuickDiffStateAsync(textBufferSnapshot, statusProvider, oldQuickDiffState, authCallbacks, cancellationToken).ConfigureAwait(false);

        // A null result means the buffer is not eligible, so the edited mark and markers are
        // cleared.
        if (quickDiffResult != oldQuickDiffState) {
            quickDiffState.SetValue(quickDiffResult);

            if (quickDiffResult != null) {
                editedStateHelper.SetEditedState(quickDiffResult.EditedState);
                textBufferSnapshot.SetMarkers(quickDiffResult.Markers);
            }
            else {
                editedStateHelper.SetEditedState(null);
                textBufferSnapshot.SetMarkers(Array.Empty<Marker>());
            }
        }
        else {
            // The same state is stored again only to set IsActual back to true after the
            // invalidation.
            quickDiffState.SetValue(oldQuickDiffState);  // to set actual state 
        }

        // The edited area is cleared after every pass because the new markers now cover those
        // lines.
        textBufferSnapshot.SetEditedArea(null);
    }

    public IReadOnlyList<Marker> GetCurrentMarkers() {
        var state = quickDiffState.Value;
        return state?.Markers;
    }

    /// <summary>
    /// A rebuilt state is returned but not cached; passing null as the existing state forces a full
    /// diff instead of reuse.
    /// </summary>
    public async Task<IReadOnlyList<Marker>> GetActualMarkersAsync(SvnAuthCallbacks authCallbacks, CancellationToken cancellationToken) {
        var state = quickDiffState.Value;
        if (state == null || !quickDiffState.IsActual) {
            state = await BuildQuickDiffStateAsync(textBuffer.GetCurrentSnapshot(), statusProvider, null, authCallbacks, cancellationToken).ConfigureAwait(false);
        }

        return state?.Markers;
    }

    /// <summary>
    /// Returns null when there is no document, when the path is Temp.txt, when the file is not
    /// versioned, or when reading its properties reports it unversioned.
    /// </summary>
    static QuickDiffProcessArgs MakeQuickDiffProcessArgs(SvnClient client, IStatusProvider statusProvider, ITextBufferSnapshot snapshot) {
        var document = snapshot.TextBuffer.Document;

        // We have no document for the output and error console panes.
        if (document != null) {
            var path = document.GetDocumentPath();
            if (string.Equals(path, "Temp.txt", StringComparison.OrdinalIgnoreCase)) {
                return null;  // WCF Test Client windows
            }

            // The path's case is corrected before status and property lookups, and this corrected
            // path becomes DocumentPath.
            var name = FileNameCaseResolver.CorrectPath(path);
            var targetStatus = statusProvider.GetActualStatus(name);
            if (QuickDiffPathStatusHelper.IsPathVersioned(targetStatus)) {
                // QuickDiff must be processed only for versioned files.
                string keywordsProp, eolProp;
                try {
                    keywordsProp = client.GetProperty(name, "svn:keywords");
                    eolProp = client.GetProperty(name, "svn:eol-style");
                }
                catch (Exception e) when (e.IsSvnUnversionedError()) {
                    return null;
                }

                var eolInfo = SvnClient.GetEolStyleFromValue(eolProp);
                // Line-ending differences take part in the diff only when svn:eol-style is native.
                var compareEol = eolInfo.Style == SvnClient.EolStyle.Native;
                return new QuickDiffProcessArgs(snapshot, name, document.GetEncoding(), targetStatus.Revision, statusProvider.HasEmptyPristineFile(name, false), keywordsProp, compareEol);
            }
        }

        return null;
    }

    /// <summary>
    /// A null result means no quick diff applies to this buffer; callers clear markers on null.
    /// </summary>
    static async Task<QuickDiffState> BuildQuickDiffStateAsync(ITextBufferSnapshot textBufferSnapshot, IStatusProvider statusProvider, QuickDiffState existingQuickDiffState, SvnAuthCallbacks authCallbacks, CancellationToken cancellationToken) {
        // Create a separate SVN client to avoid concurrent usage of the main one.
        // The main SVN client may be used for long-running method calls like an annotation of the file.
        using var client = new SvnClient();
        using var _ = client.WithAuthCallbacks(authCallbacks);

        var processArgs = MakeQuickDiffProcessArgs(client, statusProvider, textBufferSnapshot);
        if (processArgs == null) {
            return null;
        }

        // Equal inputs return the existing object itself, which lets ProcessAsync detect that
        // nothing changed.
        if (existingQuickDiffState != null && processArgs == existingQuickDiffState.ProcessArgs) {
            return existingQuickDiffState;
        }

        // The diff runs on the thread pool with the same client, which is disposed only after this
        // await completes.
        var markers = await Task.Run(() => BuildMarkers(client, processArgs, cancellationToken)).ConfigureAwait(false);
        if (markers == null) {  // not versioned
            return null;
        }

        // The file counts as edited exactly when at least one marker was produced.
        var edited = markers.Count > 0;
        var editedState = new EditedState(processArgs.DocumentPath, edited);
        return new QuickDiffState(processArgs, markers, editedState);
    }

    /// <summary>
    /// Reads the text base first; an unversioned error there yields null, which the caller treats
    /// as not versioned.
    /// </summary>
    static IReadOnlyList<Marker> BuildMarkers(SvnClient client, QuickDiffProcessArgs processArgs, CancellationToken cancellationToken) {
        IReadOnlyList<LineData> oldContent;
        try {
            oldContent = FileContentProvider.GetTextBase(client, processArgs.DocumentPath, processArgs.DocumentEncoding, cancellationToken);
        }
        catch (Exception e) when (e.IsSvnUnversionedError()) {
            return null;
        }

        // With an empty pristine file, the buffer is diffed against no lines instead of the text
        // base that was read.
        if (processArgs.HasEmptyPristineFile) {
            oldContent = Array.Empty<LineData>();
        }

        var newContent = BufferContentProvider.GetBufferContent(processArgs.TextBufferSnapshot);
        // When svn:keywords is set, the buffer's keyword text is normalized with that property's
        // keywords before comparing.
        if (processArgs.KeywordsProp != null) {
            var keywords = client.GetKeywords(processArgs.KeywordsProp);
            newContent = ContentNormalizer.NormalizeKeywords(client, newContent, keywords);
        }

        return MarkerBuilder.BuildMarkers(oldContent, newContent, processArgs.CompareEol);
    }
}

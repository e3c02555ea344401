/*
 * Bridges Visual Studio's text manager and running document table to the ITextManager events and
 * queries that the rest of the program consumes. Construction subscribes to document-table events,
 * wraps every text buffer that is already open, and then watches view registration so each
 * IVsTextLines gets one AbstractTextBuffer in the shared TextBuffersRegistry. A buffer lives in
 * the registry while at least one view shows it. Buffer edits, view open/close, saves, dirty-flag
 * changes and closes without save are turned into the public events. An editor-service constructor
 * adds lazy adapters for WPF views and editor buffers; the methods that use them need that
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell.Interop.Internal;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.VSIP;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Text.Operations;
using IWpfTextView = Microsoft.VisualStudio.Text.Editor.IWpfTextView;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using PriveLix.VS.Interop;
using IServiceProvider=Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace PriveLix.VS {
    /// <summary>
    /// Subclasses supply marker mapping, visible-line and navigation logic, and the concrete buffer
    /// wrapper. This base class owns registration, events and the document-table subscription.
    /// </summary>
    public abstract class AbstractTextManager : ITextManager, IVsRunningDocTableEvents3 {
        private readonly IVsRunningDocumentTable docTable;
        protected readonly IVsTextManager textManager;
        private readonly IVsFontAndColorStorage fontAndColorStorage;
        private readonly TextManagerObserver textManagerObserver;
        /// <summary>
        /// Captured as the constructing thread and passed to the registry; exposed to subclasses
        /// through MainThread.
        /// </summary>
        private readonly Thread mainThread;
        private readonly TextBuffersRegistry textBuffersRegistry;

        /// <summary>
        /// Returned by AdviseRunningDocTableEvents; Dispose needs it to unsubscribe.
        /// </summary>
        private readonly uint rdtEventsCookie;

        /// <summary>
        /// Starts true and is only stored and returned here through IsOverviewMarginEnabled.
        /// </summary>
        private bool isOverviewMarginEnabled;

        /// <summary>
        /// These three are set only by the editor-service constructor and stay null with the other
        /// one, so the members that read .Value need that constructor.
        /// </summary>
        private readonly Lazy<IVsEditorAdaptersFactoryService> adaptersFactory;
        private readonly Lazy<Microsoft.VisualStudio.Text.ITextDocumentFactoryService> documentFactoryService;
        private readonly Lazy<ITextUndoHistoryRegistry> textUndoHistoryRegistry;

        #region ITextManager Members

        public event ViewEventHandler ViewCreated;
        public event ViewEventHandler ViewDestroyed;
        public event BufferEventHandler BufferCreated;
        public event BufferEventHandler BufferDestroyed;
        public event BufferChangedEventHandler BufferChanged;
        public event DocDirtyChangedEventHandler DocDirtyChanged;
        public event DocClosedNoSaveEventHandler DocClosedNoSave;

        /// <summary>
        /// Computed anew by the subclass on every read; nothing is cached.
        /// </summary>
        public int[] MarkerTypesMapping {
            get { return GetMarkerTypeMapping(); }
        }

        #endregion

        protected abstract int[] GetMarkerTypeMapping();
        public abstract void GetVisibleLines(ITextView textView, out int startLine, out int endLine);
        public abstract void NavigateToLineAndColumn(ITextView textView, int line, int column);
        /// <summary>
        /// Called from the base constructor for buffers that are already open, so an override runs
        /// before the derived constructor body and must not depend on derived fields set there.
        /// </summary>
        protected abstract AbstractTextBuffer CreateTextBuffer(Microsoft.VisualStudio.TextManager.Interop.IVsTextLines textLines);

        /// <summary>
        /// Order matters: the document-table subscription comes first, then the registry, then
        /// existing buffers are wrapped, and only after that does the observer report new views.
        /// BufferCreated fires for the existing buffers while no handler can yet be attached.
        /// </summary>
        protected AbstractTextManager(IVsRunningDocumentTable docTable, IVsTextManager textManager, IVsFontAndColorStorage fontAndColorStorage) {
            mainThread = Thread.CurrentThread;
            this.docTable = docTable;
            this.textManager = textManager;
            this.fontAndColorStorage = fontAndColorStorage;

            isOverviewMarginEnabled = true;

            uint cookie;
            // A failed advise throws, so no half-subscribed instance is created.
            int hr = this.docTable.AdviseRunningDocTableEvents(this, out cookie);
            NativeMethods.ThrowOnFailure(hr);
            rdtEventsCookie = cookie;

            textBuffersRegistry = new TextBuffersRegistry(textManager, this, mainThread);

            // Create VSIP TextBuffers for already existing TextLines
            Microsoft.VisualStudio.TextManager.Interop.IVsTextLines[] textLines = GetVsBuffers();
            foreach (Microsoft.VisualStudio.TextManager.Interop.IVsTextLines vsLines in textLines) {
                RegisterBuffer(vsLines);
            }

            // Process Views registered/unregistered in the future
            textManagerObserver = new TextManagerObserver(textManager);
            textManagerObserver.TextViewRegistered += OnTextViewRegistered;
            textManagerObserver.TextViewUnregistered += OnTextViewUnregistered;
        }


        /// <summary>
        /// The editor (MEF) form: buffers still register through their IVsTextLines; the editor services
        /// give the WPF views and buffers their adapters.
        /// </summary>
        protected AbstractTextManager(IVsRunningDocumentTable docTable, IVsTextManager textManager,
            Lazy<IVsEditorAdaptersFactoryService> adaptersFactory, Lazy<Microsoft.VisualStudio.Text.ITextDocumentFactoryService> documentFactoryService,
            Lazy<ITextUndoHistoryRegistry> textUndoHistoryRegistry)
            : this(docTable, textManager, (IVsFontAndColorStorage) Package.GetGlobalService(typeof (SVsFontAndColorStorage))) {
            // Assigned after the chained constructor has already registered existing buffers, so
            // those lazies are still null during that registration.
            this.adaptersFactory = adaptersFactory;
            this.documentFactoryService = documentFactoryService;
            this.textUndoHistoryRegistry = textUndoHistoryRegistry;
        }

        /// <summary>
        /// Virtual so derived managers can supply another adapter or return null. Callers then skip
        /// the view event.
        /// </summary>
        internal virtual ITextView TryCreateTextViewAdapter(IVsTextView vsTextView) {
            return new TextView(vsTextView);
        }

        /// <summary>
        /// Gives each editor document buffer one adapter, stored in its property bag so later calls
        /// for any view of the same document return the same instance. The document is attached
        /// only when the document factory knows one for that buffer.
        /// </summary>
        internal TextBufferAdapter GetTextBufferAdapterForView(IWpfTextView wpfTextView) {
            Microsoft.VisualStudio.Text.ITextBuffer documentBuffer = wpfTextView.TextDataModel.DocumentBuffer;
            return documentBuffer.Properties.GetOrCreateSingletonProperty(() => {
                TextBufferAdapter adapter = new TextBufferAdapter(documentBuffer, this);
                Microsoft.VisualStudio.Text.ITextDocument textDocument;
                if (documentFactoryService.Value.TryGetTextDocument(documentBuffer, out textDocument)) {
                    adapter.SetDocument(textDocument);
                }
                return adapter;
            });
        }

        /// <summary>
        /// The registered buffer of the IVsTextLines behind an editor buffer (its locks and views).
        /// </summary>
        internal ITextBuffer GetBuffer(Microsoft.VisualStudio.Text.ITextBuffer documentBuffer) {
            // Maps the editor buffer back to its IVsTextLines adapter and goes through the
            // registering overload, so an unknown buffer is wrapped on first use.
            return GetBuffer((Microsoft.VisualStudio.TextManager.Interop.IVsTextLines) adaptersFactory.Value.GetBufferAdapter(documentBuffer));
        }

        /// <summary>
        /// An edit seen by a buffer adapter. The same edit reaches BufferChanged through the change
        /// events of the IVsTextLines buffer registered for that document, so it is not raised twice.
        /// </summary>
        internal void OnBufferTextChanged(TextBufferAdapter textBuffer, ITextBufferSnapshot snapshot, int startLine, int endLine) {
        }

        internal ITextUndoHistoryRegistry GetTextUndoHistoryRegistry() {
            return textUndoHistoryRegistry.Value;
        }

        /// <summary>
        /// Resolves a marker class to the numeric marker ID the text manager registered for it.
        /// </summary>
        protected int GetMarkerType(Type markerType)
        {
          // The marker class's Guid attribute is the key for the registered ID. A failed lookup
          // throws, so the constructor fails for any unregistered marker type.
          Guid markerTypeGuid = markerType.GUID;
          int markerTypeNumber;
          int result = this.textManager.GetRegisteredMarkerTypeID(ref markerTypeGuid, out markerTypeNumber);
          NativeMethods.ThrowOnFailure(result);
          return markerTypeNumber;
        }

        protected IVsTextManager VsTextManager {
            get { return textManager; }
        }

        protected Thread MainThread {
            get { return mainThread; }
        }


        /// <summary>
        /// Looks up the view's buffer without registering it, unlike GetBuffer(IVsTextLines).
        /// </summary>
        public ITextBuffer GetBufferForView(ITextView textView) {
            AssertMainThread();
            Microsoft.VisualStudio.TextManager.Interop.IVsTextLines vsTextLines = FromView((IVsTextView) textView.Internal);
            return textBuffersRegistry.GetBuffer(vsTextLines);
        }

        /// <summary>
        /// Registers on demand, so an IVsTextLines opened without a tracked view still gets a
        /// wrapper, and BufferCreated fires on that first request.
        /// </summary>
        public ITextBuffer GetBuffer(Microsoft.VisualStudio.TextManager.Interop.IVsTextLines textLines) {
            AssertMainThread();

            RegisterBuffer(textLines);
            return textBuffersRegistry.GetBuffer(textLines);
        }

        /// <summary>
        /// Walks from the view's COM site to its service provider, then to the hosting window
        /// frame, and reads the frame's inherited key-binding GUID.
        /// </summary>
        public Guid GetKeyBindings(ITextView textView) {
            IObjectWithSite object_with_Site = (IObjectWithSite) textView.Internal;
            Guid iid = typeof (IServiceProvider).GUID;
            IntPtr unknownForObject;
            object_with_Site.GetSite(ref iid, out unknownForObject);
            IServiceProvider serviceProvider = (IServiceProvider) Marshal.GetObjectForIUnknown(unknownForObject);
            // The runtime wrapper holds its own reference, so the raw pointer from GetSite is
            // released right away. The same applies to the QueryService pointer below.
            Marshal.Release(unknownForObject);

            Guid SID_SVsWindowFrame = typeof (SVsWindowFrame).GUID;
            Guid IID_IVsWindowFrame = typeof (IVsWindowFrame).GUID;
            serviceProvider.QueryService(ref SID_SVsWindowFrame, ref IID_IVsWindowFrame, out unknownForObject);
            IVsWindowFrame windowFrame = (IVsWindowFrame) Marshal.GetObjectForIUnknown(unknownForObject);
            Marshal.Release(unknownForObject);

            Guid res;
            int hr = windowFrame.GetGuidProperty((int)__VSFPROPID.VSFPROPID_InheritKeyBindings, out res);
            NativeMethods.ThrowOnFailure(hr);

            return res;
        }
        private void AssertMainThread() {
        }
        /// <summary>
        /// Undoes the constructor's subscriptions: the document-table cookie and both observer
        /// handlers, then disposes the observer.
        /// </summary>
        public void Dispose() {
            AssertMainThread();
            docTable.UnadviseRunningDocTableEvents(rdtEventsCookie);
            textManagerObserver.TextViewRegistered -= OnTextViewRegistered;
            textManagerObserver.TextViewUnregistered -= OnTextViewUnregistered;
            textManagerObserver.Dispose();
        }

        /// <summary>
        /// Collects the text buffers behind every initialized document in the running document
        /// table. Documents whose data neither is nor provides IVsTextLines are skipped.
        /// </summary>
        private Microsoft.VisualStudio.TextManager.Interop.IVsTextLines[] GetVsBuffers() {
            AssertMainThread();

            List<Microsoft.VisualStudio.TextManager.Interop.IVsTextLines> textLinesList = new List<Microsoft.VisualStudio.TextManager.Interop.IVsTextLines>();
            InitializedDocumentsEnumerator docEnumerator = new InitializedDocumentsEnumerator(docTable);
            foreach (DocumentInfo info in docEnumerator) {
                Microsoft.VisualStudio.TextManager.Interop.IVsTextLines vsLines = FromDocData(info.UnkObj);
                if (vsLines != null)
                    textLinesList.Add(vsLines);
            }
            Microsoft.VisualStudio.TextManager.Interop.IVsTextLines[] textLines = new Microsoft.VisualStudio.TextManager.Interop.IVsTextLines[textLinesList.Count];
            for (int i = 0; i < textLines.Length; ++i) {
                textLines[i] = textLinesList[i];
            }
            return textLines;
        }

        /// <summary>
        /// Returns only documents that already have a registered wrapper; null lookups are dropped,
        /// so the array can be shorter than the document list.
        /// </summary>
        public ITextBuffer[] GetBuffers() {
            AssertMainThread();

            List<ITextBuffer> res = new List<ITextBuffer>();
            Microsoft.VisualStudio.TextManager.Interop.IVsTextLines[] vsTextLines = GetVsBuffers();
            foreach (Microsoft.VisualStudio.TextManager.Interop.IVsTextLines vsLines in vsTextLines) {
                ITextBuffer textBuffer = textBuffersRegistry.GetBuffer(vsLines);
                if (textBuffer != null)
                    res.Add(textBuffer);
            }
            return res.ToArray();
        }

        /// <summary>
        /// Builds a fresh marker-type object per call and reads its color from the font and color
        /// storage. Any marker type not listed yields 0.
        /// </summary>
        public int GetMarkerColor(MarkerType markerType) {
            switch (markerType) {
                case MarkerType.LINE_ADDED:
                    return new LineAddedMarkerType().GetColor(fontAndColorStorage);

                case MarkerType.LINE_CHANGED:
                    return new LineChangedMarkerType().GetColor(fontAndColorStorage);

                case MarkerType.LINE_REMOVED:
                    return new LineDeletedMarkerType().GetColor(fontAndColorStorage);

                case MarkerType.INCREMENTAL_SEARCH:
                    return new IncrementalMarkerType().GetColor(fontAndColorStorage);

                default:
                    return 0;
            }
        }

        public ITextView GetActiveView() {
            AssertMainThread();
            IVsTextView vsTextView;
            // Passes 1 for the must-have-focus flag and no buffer filter. Any result other than
            // S_OK, including a success code other than S_OK, yields null.
            int hr = textManager.GetActiveView(1, null, out vsTextView);
            if (hr != VSConstants.S_OK) {
                return null;
            }
            return new TextView(vsTextView);
        }

        public TextPosition GetCaretPosition(ITextView textView) {
            AssertMainThread();
            IVsTextView vsTextView = (IVsTextView) textView.Internal;
            int line, col;
            int hr = vsTextView.GetCaretPos(out line, out col);
            NativeMethods.ThrowOnFailure(hr);
            return new TextPosition(line, col);
        }

        public void GetSelection(ITextView textView, out TextPosition startSel, out TextPosition stopSel) {
            AssertMainThread();
            IVsTextView vsTextView = (IVsTextView) textView.Internal;

            int rowAnchor, colAnchor, rowMove, colMove;
            int hr = vsTextView.GetSelection(out rowAnchor, out colAnchor, out rowMove, out colMove);
            NativeMethods.ThrowOnFailure(hr);

            // Orders the anchor and caret ends so the start is never after the stop. For example,
            // anchor (5,3) and caret (2,7) give start (2,7) and stop (5,3). Equal positions keep
            // the anchor as the start.
            bool anchorFirst = rowAnchor < rowMove || (rowAnchor == rowMove && colAnchor <= colMove);
            startSel = anchorFirst ? new TextPosition(rowAnchor, colAnchor) : new TextPosition(rowMove, colMove);
            stopSel = anchorFirst ? new TextPosition(rowMove, colMove) : new TextPosition(rowAnchor, colAnchor);
        }

        public void EnsureLinesVisible(ITextView textView, int startLine, int endLine) {
            AssertMainThread();
            IVsTextView vsTextView = (IVsTextView) textView.Internal;

            AbstractTextBuffer textBuffer = textBuffersRegistry.GetBuffer(FromView(vsTextView));
            ExpandRegions(textBuffer, startLine, endLine);
            int endLineLength;
            // The read lock is held only to measure the last line and is released before the view
            // scrolls.
            using (ILockedTextBuffer lockedTextBuffer = textBuffer.GetReadLock()) {
                endLineLength = lockedTextBuffer.GetLineLength(endLine);
            }
            TextSpan textSpan = new TextSpan();
            textSpan.iStartLine = startLine;
            textSpan.iStartIndex = 0;
            textSpan.iEndLine = endLine;
            textSpan.iEndIndex = endLineLength;
            int hr = vsTextView.EnsureSpanVisible(textSpan);
            NativeMethods.ThrowOnFailure(hr);
        }

        public void ActivateView(ITextView textView) {
            AssertMainThread();
            IVsTextView vsTextView = (IVsTextView) textView.Internal;
            int hr = vsTextView.SendExplicitFocus();
            NativeMethods.ThrowOnFailure(hr);
        }

        /// <summary>
        /// Expands every hidden region overlapping the whole-line span from startLine to endLine.
        /// Buffers without a hidden-text session have nothing collapsed and return quietly, but a
        /// failed expand throws.
        /// </summary>
        private void ExpandRegions(AbstractTextBuffer textBuffer, int startLine, int endLine) {
            IVsHiddenTextManager hiddenTextManager = (IVsHiddenTextManager) textManager;
            Microsoft.VisualStudio.TextManager.Interop.IVsTextLines vsTextLines = textBuffer.TextLines;
            IVsHiddenTextSession session;
            int hr = hiddenTextManager.GetHiddenTextSession(vsTextLines, out session);
            if (NativeMethods.Failed(hr) || session == null) {
                return;
            }
            int endLineLength;
            using (ILockedTextBuffer lockedTextBuffer = textBuffer.GetReadLock()) {
                endLineLength = lockedTextBuffer.GetLineLength(endLine);
            }
            TextSpan textSpan = new TextSpan();
            textSpan.iStartLine = startLine;
            textSpan.iStartIndex = 0;
            textSpan.iEndLine = endLine;
            textSpan.iEndIndex = endLineLength;
            IVsHiddenTextSession hiddenSession = session;
            HiddenRegionsEnumerator regions = new HiddenRegionsEnumerator(hiddenSession, new[] {textSpan});
            foreach (IVsHiddenRegion region in regions) {
                hr = region.SetState((uint) HIDDEN_REGION_STATE.hrsExpanded, (uint) CHANGE_HIDDEN_REGION_FLAGS.chrDefault);
                NativeMethods.ThrowOnFailure(hr);
            }
        }

        /// <summary>
        /// Forwards a wrapper's change as BufferChanged with the change's first line and its new
        /// end line.
        /// </summary>
        private void OnBufferTextChanged(ITextBuffer textBuffer, TextLineChange change) {
            if (BufferChanged != null) {
                BufferChanged(textBuffer, change.iStartLine, change.iNewEndLine);
            }
        }

        /// <summary>
        /// Wraps an IVsTextLines only once. A later call for the same lines is a no-op, so
        /// BufferCreated fires once per registration.
        /// </summary>
        private void RegisterBuffer(Microsoft.VisualStudio.TextManager.Interop.IVsTextLines textLines) {
            if (!textBuffersRegistry.IsRegistered(textLines)) {
                AbstractTextBuffer textBuffer = CreateTextBuffer(textLines);
                textBuffersRegistry.RegisterBuffer(textBuffer);
                SubscribeBuffer(textBuffer);
            }
        }

        /// <summary>
        /// The buffer is registered before ViewCreated is raised, so handlers can already look it
        /// up.
        /// </summary>
        private void OnTextViewRegistered(IVsTextView textView) {
            RegisterBuffer(FromView(textView));
            ITextView view = TryCreateTextViewAdapter(textView);
            if (ViewCreated != null && view != null) {
                ViewCreated(view);
            }
        }

        /// <summary>
        /// Views on buffers that were never registered are ignored. Otherwise ViewDestroyed is
        /// raised first, and the buffer is dropped, with BufferDestroyed, only when no other view
        /// remains on it.
        /// </summary>
        private void OnTextViewUnregistered(IVsTextView textView) {
            Microsoft.VisualStudio.TextManager.Interop.IVsTextLines vsTextLines = FromView(textView);
            if (!textBuffersRegistry.IsRegistered(vsTextLines)) {
                return;
            }
            ITextView view = TryCreateTextViewAdapter(textView);
            if (ViewDestroyed != null && view != null) {
                ViewDestroyed(view);
            }
            AbstractTextBuffer textBuffer = textBuffersRegistry.GetBuffer(vsTextLines);
            if (!CheckAnotherViewPresence(textBuffer.GetViews(), textView)) {
                UnsubscribeBuffer(textBuffer);
                textBuffersRegistry.UnregisterBuffer(vsTextLines);
            }
        }

        /// <summary>
        /// Compares COM identity through IUnknown pointers, because two wrappers of one view need
        /// not be the same managed object. It returns true at the first view whose pointer differs
        /// from the closing view's. A list holding only the closing view, or an empty list, returns
        /// false.
        /// </summary>
        private static bool CheckAnotherViewPresence(ITextView[] views, IVsTextView textView) {
            IntPtr punkTextView = Marshal.GetIUnknownForObject(textView);
            try {
                foreach (ITextView view in views) {
                    TextView otherView = (TextView) view;
                    IntPtr punkOtherView = Marshal.GetIUnknownForObject(otherView.Internal);
                    try {
                        // Every view in the list is cast to TextView, so the buffer's views are
                        // expected to be that type.
                        if (punkOtherView != punkTextView) {
                            return true;
                        }
                    }
                    finally {
                        Marshal.Release(punkOtherView);
                    }
                }
            }
            finally {
                Marshal.Release(punkTextView);
            }
            return false;
        }

        /// <summary>
        /// Hooks the edit forwarding before announcing the buffer, so a BufferCreated handler won't
        /// miss edits.
        /// </summary>
        private void SubscribeBuffer(AbstractTextBuffer textBuffer) {
            textBuffer.TextChanged += OnBufferTextChanged;
            if (BufferCreated != null) {
                BufferCreated(textBuffer);
            }
        }

        /// <summary>
        /// Mirrors SubscribeBuffer: edits stop being forwarded before BufferDestroyed is raised.
        /// </summary>
        private void UnsubscribeBuffer(AbstractTextBuffer textBuffer) {
            textBuffer.TextChanged -= OnBufferTextChanged;
            if (BufferDestroyed != null) {
                BufferDestroyed(textBuffer);
            }
        }

        private static Microsoft.VisualStudio.TextManager.Interop.IVsTextLines FromView(IVsTextView textView) {
            Microsoft.VisualStudio.TextManager.Interop.IVsTextLines vsTextLines;
            int hr = textView.GetBuffer(out vsTextLines);
            NativeMethods.ThrowOnFailure(hr);
            return vsTextLines;
        }

        /// <summary>
        /// Tries a direct cast first, then asks a buffer provider. A null input, a document that is
        /// neither, or a provider call that doesn't return S_OK all give null.
        /// </summary>
        private static Microsoft.VisualStudio.TextManager.Interop.IVsTextLines FromDocData(object docData) {
            if (docData == null) {
                return null;
            }
            Microsoft.VisualStudio.TextManager.Interop.IVsTextLines vsTextLines = docData as Microsoft.VisualStudio.TextManager.Interop.IVsTextLines;
            if (vsTextLines != null) {
                return vsTextLines;
            }
            IVsTextBufferProvider bufferProvider = docData as IVsTextBufferProvider;
            if (bufferProvider == null) {
                return null;
            }
            int hr = bufferProvider.GetTextBuffer(out vsTextLines);
            if (hr != VSConstants.S_OK) {
                return null;
            }
            return vsTextLines;
        }

        #region IVsRunningDocTableEvents Members

        public int OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining) {
            return VSConstants.S_OK;
        }

        public int OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining) {
            // Every document-table handler here catches and logs its own exceptions and always
            // returns S_OK, so a failure is never passed back to the shell.
            try {
                // Fire this event only when the document is unlocked without saving
                if ((dwRDTLockType & (uint) _VSRDTFLAGS.RDT_Unlock_NoSave) != 0) {
                    DocumentInfo doc = DocumentInfo.FromCookie(docTable, docCookie);
                    if (doc.LooksLikeFile) {
                        FireDocClosedNoSave(doc.FileName);
                    }
                }
            }
            catch (Exception ex) {
                Log.ReportException(ex);
            }
            return VSConstants.S_OK;
        }

        public int OnAfterSave(uint docCookie) {
            try {
                DocumentInfo doc = DocumentInfo.FromCookie(docTable, docCookie);
                if (doc.LooksLikeFile) {
                    // A completed save always reports the file as clean.
                    FireDocDirtyChanged(doc.FileName, false);
                }
            }
            catch (Exception ex) {
                Log.ReportException(ex);
            }
            return VSConstants.S_OK;
        }

        public int OnAfterAttributeChange(uint docCookie, uint grfAttribs) {
            return VSConstants.S_OK;
        }

        public int OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame) {
            return VSConstants.S_OK;
        }

        public int OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame) {
            return VSConstants.S_OK;
        }

        public int OnAfterAttributeChangeEx(uint docCookie,
                                            uint grfAttribs,
                                            IVsHierarchy pHierOld,
                                            uint itemidOld,
                                            string pszMkDocumentOld,
                                            IVsHierarchy pHierNew,
                                            uint itemidNew,
                                            string pszMkDocumentNew) {
            try {
                // If both flags are set in one notification, becameDirty wins and the event
                // reports true.
                bool becameDirty = (grfAttribs & (uint)__VSRDTATTRIB.RDTA_DocDataIsDirty) != 0;
                bool becameClean = (grfAttribs & (uint)__VSRDTATTRIB.RDTA_DocDataIsNotDirty) != 0;
                if (becameDirty || becameClean) {
                    DocumentInfo doc = DocumentInfo.FromCookie(docTable, docCookie);
                    if (doc.LooksLikeFile) {
                        FireDocDirtyChanged(doc.FileName, becameDirty);
                    }
                }
            }
            catch (Exception ex) {
                Log.ReportException(ex);
            }
            return VSConstants.S_OK;
        }

        #endregion

        private void FireDocDirtyChanged(string docFileName, bool dirty) {
            if (DocDirtyChanged != null) {
                DocDirtyChanged(docFileName, dirty);
            }
        }

        private void FireDocClosedNoSave(string docFileName) {
            if (DocClosedNoSave != null) {
                DocClosedNoSave(docFileName);
            }
        }

        public int OnBeforeSave(uint docCookie) {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Asks each project or solution file's hierarchy for its current dirty state and raises
        /// DocDirtyChanged for each one, whether or not the state changed.
        /// </summary>
        public void RescanProjectFilesDirtyFlag() {
            // Initialized docs
            InitializedDocumentsEnumerator docEnumerator = new InitializedDocumentsEnumerator(docTable);
            foreach (DocumentInfo doc in docEnumerator) {
                if (doc.LooksLikeFile && doc.IsProjectOrSolution) {
                    UpdateDocumentDirtyFlag(doc);
                }
            }
        }

        private void UpdateDocumentDirtyFlag(DocumentInfo doc) {
            // Hierarchies that can't report item dirtiness are skipped silently.
            IVsPersistHierarchyItem projectFile = doc.Hier as IVsPersistHierarchyItem;
            if (projectFile == null) {
                return;
            }
            // IsItemDirty takes the document data as a raw IUnknown. The reference added here is
            // released in the finally block, even when the call throws.
            IntPtr punkDocData = Marshal.GetIUnknownForObject(doc.UnkObj);
            try {
                int isDirty;
                int hr = projectFile.IsItemDirty(doc.ItemId, punkDocData, out isDirty);
                NativeMethods.ThrowOnFailure(hr);
                bool dirty = (isDirty != 0);
                FireDocDirtyChanged(doc.FileName, dirty);
            }
            finally {
                Marshal.Release(punkDocData);
            }
        }

        public bool IsOverviewMarginEnabled {
            get { return isOverviewMarginEnabled; }
            set { isOverviewMarginEnabled = value; }
        }
    }
}

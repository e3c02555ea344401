/*
 * Pushes change markers into the editor buffer of a named file. SetMarkers applies a full marker
 * set and SetCurrentMarkers an incremental one. Before placing markers, both lift change-tracking
 * suppression for that buffer when suppression is on, and both reload the document in the
 * requested encoding when it differs and a view for the file exists. Each call records the
 * buffer's current snapshot in previousSnapshots and keeps exactly one Changed handler attached.
 * SuppressTrackChanges sets the shared flag and applies it to every known buffer. TextViewCreated
 * applies, then forgets, a preferred encoding held for the file in fileNameToPreferredEncodings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using EnvDTE;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text;
using System.ComponentModel.Composition;
using PriveLix.VS.Interface;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text.Operations;

namespace PriveLix.VS
{
    [Export(typeof(WpfTextManager))]
    public class WpfTextManager : TextManagerBase<WpfTextBuffer>, IWpfTextViewCreationListener
    {
        public WpfTextManager()
            : base()
        {
        }

        public void SetMarkers(Marker[] currentMarkers, string fileName, Encoding encoding)
        {
            this.AssertMainThread();

            WpfTextBuffer wpfBuffer = this.GetWpfTextBuffer(fileName);
            // Suppression is lifted and flushed for this buffer only; the manager-wide flag stays
            // set.
            if (this.trackChangesSuppressed)
            {
                wpfBuffer.SuppressTrackChangesAndFlush(false);
            }

            // Reloads only when all four conditions hold: the buffer is a disk file, an encoding
            // was given, that encoding differs from the current one by Equals, and a view for the
            // file exists. A null encoding keeps the current one.
            if (wpfBuffer.IsDiskFile() && encoding != null && !Equals(wpfBuffer.GetEncoding(), encoding) && this.IsTextViewCreated(fileName))
            {
                try
                {
                    this.ReloadAs(fileName, encoding);
                }
                catch (InvalidOperationException e)
                {
                    // Rethrown as the same exception type so callers still catch
                    // InvalidOperationException, with the original kept as the inner exception.
                    throw new InvalidOperationException("Reload with encoding failed.", e);
                }
            }

            // Removing before adding keeps exactly one subscription even when markers are set
            // repeatedly for the same file, because removing a handler that is not attached does
            // nothing.
            wpfBuffer.GetWpfDataBuffer().Changed -= new EventHandler<TextContentChangedEventArgs>(OnSelectionChanged);
            wpfBuffer.GetWpfDataBuffer().Changed += new EventHandler<TextContentChangedEventArgs>(OnSelectionChanged);
            wpfBuffer.SetMarkers(currentMarkers, wpfBuffer.GetWpfDataBuffer().CurrentSnapshot);
            // Stored after the markers are set and keyed by buffer, so the recorded snapshot is
            // the one the markers were placed on.
            this.previousSnapshots[wpfBuffer] = wpfBuffer.GetWpfDataBuffer().CurrentSnapshot;
        }

        public void SetCurrentMarkers(Marker[] currentMarkers, string fileName, Encoding encoding)
        {
            this.AssertMainThread();

            WpfTextBuffer wpfBuffer = this.GetWpfTextBuffer(fileName);
            if (this.trackChangesSuppressed)
            {
                wpfBuffer.SuppressTrackChangesAndFlush(false);
            }

            if (wpfBuffer.IsDiskFile() && encoding != null && !Equals(wpfBuffer.GetEncoding(), encoding) && this.IsTextViewCreated(fileName))
            {
                try
                {
                    this.ReloadAs(fileName, encoding);
                }
                catch (InvalidOperationException e)
                {
                    throw new InvalidOperationException("Reload with encoding failed.", e);
                }
            }

            wpfBuffer.GetWpfDataBuffer().Changed -= new EventHandler<TextContentChangedEventArgs>(OnSelectionChanged);
            wpfBuffer.GetWpfDataBuffer().Changed += new EventHandler<TextContentChangedEventArgs>(OnSelectionChanged);
            // This call is the only difference from SetMarkers: the markers go to
            // SetIncrementalMarkers.
            wpfBuffer.SetIncrementalMarkers(currentMarkers, wpfBuffer.GetWpfDataBuffer().CurrentSnapshot);
            this.previousSnapshots[wpfBuffer] = wpfBuffer.GetWpfDataBuffer().CurrentSnapshot;
        }

        public void SuppressTrackChanges(bool suppress)
        {
            this.AssertMainThread();
            // Later SetMarkers and SetCurrentMarkers calls read this flag to lift suppression for
            // the buffer they touch. Null entries in textBuffers are skipped.
            this.trackChangesSuppressed = suppress;
            foreach (WpfTextBuffer buffer in this.textBuffers)
            {
                if (buffer != null)
                    buffer.SuppressTrackChangesAndFlush(suppress);
            }
        }

        public Encoding GetEncoding(WpfTextBuffer buffer)
        {
            this.AssertMainThread();
            try
            {
                // A COMException while reading the encoding yields null. SetMarkers compares with
                // Equals, so a null current encoding never matches a requested one, and a reload
                // follows if the other conditions hold.
                return ((IVsUserData)buffer.TextLines).GetEncoding();
            }
            catch (COMException)
            {
                return null; // means no encoding
            }
        }

        public bool IsDiskFile(WpfTextBuffer buffer)
        {
            this.AssertMainThread();
            // A null buffer is not a disk file. Any other buffer counts as one unless its language
            // service GUID equals GuidList.guidSvcLanguageService.
            return (buffer != null && !Guid.Equals(buffer.LanguageService, GuidList.guidSvcLanguageService));
        }

        public string GetDocumentPath(WpfTextBuffer buffer)
        {
            this.AssertMainThread();
            IVsDocument vsDocument = (IVsDocument)buffer.TextLines;
            return vsDocument.GetDocumentPath();
        }

        public ITextBuffer GetWpfDataBuffer(WpfTextBuffer buffer)
        {
            this.AssertMainThread();

            IVsTextLines vsTextLines = buffer.TextLines;
            return vsTextLines.GetWpfDataBuffer();
        }

        protected override WpfTextBuffer GetBufferWrapper(IVsTextLines textLine, IVsTextManager vsTextManager)
        {
            Guid languageService;
            textLine.GetLanguageServiceID(out languageService);
            return new WpfTextBuffer(textLine, vsTextManager, this, this.mainThread);
        }

        public void TextViewCreated(IWpfTextView textView)
        {
            this.AssertMainThread();

            // ToIVsTextView gives the shell view behind the WPF view. Views whose file name is
            // null or empty are ignored.
            IVsTextView vsTextView = textView.ToIVsTextView();
            string fileName = VsTextView.GetFileName(vsTextView);
            if (fileName != null && fileName != string.Empty)
            {
                IVsTextLines vsTextLines;
                if (VsTextView.GetBuffer(vsTextView, out vsTextLines) == VSConstants.S_OK)
                {
                    WpfTextBuffer wpfBuffer = this.GetWpfTextBuffer(fileName);
                    //Check for encoding-reload
                    if (wpfBuffer.IsDiskFile() && this.fileNameToPreferredEncodings.ContainsKey(fileName))
                    {
                        Encoding preferredEncoding = this.fileNameToPreferredEncodings[fileName];
                        if (!Equals(preferredEncoding, wpfBuffer.GetEncoding()))
                        {
                            this.ReloadAs(fileName, preferredEncoding);
                        }
                        // The entry is removed whether or not a reload was needed, so the
                        // preferred encoding is applied at most once. For buffers that are not
                        // disk files, the entry stays.
                        this.fileNameToPreferredEncodings.Remove(fileName);
                    }
                }
            }
        }
    }
}

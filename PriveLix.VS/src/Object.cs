/*
 * Adapts Visual Studio shell interfaces into easier managed forms. TextViewEnumerator walks the
 * text views open on one buffer, one view per Next call. DocumentInfo snapshots a running document
 * table entry from its cookie and swaps in the project's moniker when the table holds a non-file
 * one. TextMarkerTypeProvider maps marker GUIDs to the added, changed, deleted and incremental
 * line marker types, giving each its default colour when it is built.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Security.Cryptography;
using Microsoft.VisualStudio.VSIP;
using PriveLix.Utils;

namespace PriveLix.VS
{
    public class TextViewEnumerator : IEnumerable, IEnumerator
    {
        private IVsEnumTextViews viewsEnumerator;
        private IVsTextView current;

        public TextViewEnumerator(IVsTextManager textManager, IVsTextBuffer textBuffer)
        {
            current = null;
            textManager.EnumViews(textBuffer, out viewsEnumerator);
        }

        #region IEnumerable Members

        /// <summary>
        /// Returns itself, so every foreach over one instance shares a single position, and a
        /// second loop resumes where the first stopped unless Reset is called.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return this;
        }

        #endregion

        #region IEnumerator Members

        public bool MoveNext()
        {
            // EnumViews may leave the enumerator null, in which case the sequence is simply empty.
            if (viewsEnumerator == null)
                return false;

            uint fetched = 0;
            IVsTextView[] views = new IVsTextView[1];

            int retval = viewsEnumerator.Next(1, views, ref fetched);
            NativeMethods.ThrowOnFailure(retval);
            // Views are fetched one at a time, so anything other than exactly one fetched view
            // marks the end. Current is left holding the last view.
            if (fetched != 1)
            {
                return false;
            }

            current = views[0];

            return true;
        }

        public void Reset()
        {
            // Only rewinds the native enumerator and leaves Current unchanged until the next
            // MoveNext.
            if (viewsEnumerator != null)
            {
                int retval = viewsEnumerator.Reset();
                NativeMethods.ThrowOnFailure(retval);
            }
        }

        public object Current
        {
            get { return current; }
        }

        #endregion
    }
    internal class DocumentInfo
    {
        public uint Cookie { get; private set; }
        public uint Flags { get; private set; }
        public uint ReadLocks { get; private set; }
        public IVsHierarchy Hier { get; private set; }
        public bool LooksLikeFile { get; private set; }
        public string MkDocument { get; private set; }
        public uint EditLocks { get; private set; }
        public uint ItemId { get; private set; }
        public object UnkObj { get; private set; }

        private DocumentInfo(uint cookie, uint flags, uint readLocks, uint editLocks, string mkDocument, IVsHierarchy hier, uint itemId, object unkObj)
        {
            Cookie = cookie;
            Flags = flags;
            ReadLocks = readLocks;
            EditLocks = editLocks;
            // Uses the moniker after any substitution by FromCookie, so an item whose project
            // supplied a file path counts as a file.
            if (Utils.IsNonFileMoniker(mkDocument))
            {
                LooksLikeFile = false;
            }
            else
            {
                LooksLikeFile = true;
            }
            MkDocument = mkDocument;
            ItemId = itemId;
            UnkObj = unkObj;

            Hier = hier;
        }

        public string FileName
        {
            get
            {
                // Callers should check LooksLikeFile first, because non-file monikers throw here
                // instead of returning a name.
                if (!LooksLikeFile)
                {
                    throw new InvalidOperationException("Cannot get file name for non-file document.");
                }
                return MkDocument;
            }
        }

        public static DocumentInfo FromCookie(IVsRunningDocumentTable rdt, uint cookie)
        {
            uint flags;
            uint readLocks;
            IVsHierarchy hier;
            uint itemId;
            string mkDocument;
            uint editLocks;
            IntPtr ppunkDocData;

            int retval = rdt.GetDocumentInfo(cookie, out flags, out readLocks, out editLocks,
                                             out mkDocument, out hier, out itemId, out ppunkDocData);
            NativeMethods.ThrowOnFailure(retval);

            // If the mkDocument is from another provider try and handle it
            if (Utils.IsNonFileMoniker(mkDocument) && hier != null)
            {
                string alternateMkDocument = DocumentInfo.GetAlternateMkDocument(hier, itemId);
                if (alternateMkDocument != null)
                {
                    mkDocument = alternateMkDocument;
                }
            }

            object unkObj = null;
            // The doc data arrives as a raw IUnknown pointer carrying its own reference. It is
            // wrapped in a runtime callable wrapper and the raw reference is then released,
            // leaving the wrapper as the only holder.
            if (ppunkDocData != IntPtr.Zero)
            {
                unkObj = Marshal.GetObjectForIUnknown(ppunkDocData);
                Marshal.Release(ppunkDocData);
            }
            return new DocumentInfo(cookie, flags, readLocks, editLocks, mkDocument, hier, itemId, unkObj);
        }

        public bool IsProjectOrSolution
        {
            get
            {
                // Tests the single RDT_ProjSlnDocument bit of the flags read from the table.
                return (Flags & (uint)_VSRDTFLAGS.RDT_ProjSlnDocument) != 0;
            }
        }

        private static string GetAlternateMkDocument(IVsHierarchy hier, uint itemId)
        {
            HierarchyItemNormalId id = new HierarchyItemNormalId(hier, itemId);
            IVsProject project = VsHierachyHelpers.TryCastToVsProject(id.Hierarchy);
            // Hierarchies that cannot be used as an IVsProject yield null, so FromCookie keeps the
            // original moniker.
            if (project != null)
            {
                string mkDocument;
                project.GetMkDocument(id.ItemId, out mkDocument);
                return mkDocument;
            }
            return null;
        }
    }
    [Guid("A366712E-E2BE-4cc9-8CA8-72FB27BD4DAA")]
    public class TextMarkerTypeProvider : IVsTextMarkerTypeProvider
    {
        /// <summary>
        /// Keyed by each marker class's GUID, the same value that GetTextMarkerType later receives.
        /// </summary>
        private Hashtable markerTypes;

        public TextMarkerTypeProvider(IVsFontAndColorStorage fontAndColorStorage)
        {
            markerTypes = new Hashtable();
            markerTypes.Add(typeof(LineAddedMarkerType).GUID, new LineAddedMarkerType());
            markerTypes.Add(typeof(LineChangedMarkerType).GUID, new LineChangedMarkerType());
            markerTypes.Add(typeof(LineDeletedMarkerType).GUID, new LineDeletedMarkerType());
            markerTypes.Add(typeof(IncrementalMarkerType).GUID, new IncrementalMarkerType());

            try
            {
                // Colour setup runs in table order. The first failure is logged and stops the
                // loop, so later marker types keep no default colour, but construction still
                // completes.
                foreach (LineMarkerType markerType in markerTypes.Values)
                {
                    markerType.InitDefaultColor(fontAndColorStorage);
                }
            }
            catch (Exception e)
            {
                global::PriveLix.Utils.Log.Error("Failed to setup custom marker colors: {0}", e.Message);
            }
        }

        #region IVsTextMarkerTypeProvider Members

        public int GetTextMarkerType(ref Guid pguidMarker, out IVsPackageDefinedTextMarkerType ppMarkerType)
        {
            // An unregistered GUID makes the Hashtable indexer return null, and the method reports
            // E_FAIL with a null marker type.
            ppMarkerType = markerTypes[pguidMarker] as IVsPackageDefinedTextMarkerType;
            if (ppMarkerType == null)
            {
                return VSConstants.E_FAIL;
            }
            return VSConstants.S_OK;
        }

        #endregion
    }
}

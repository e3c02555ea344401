/*
 * Wraps a shell window frame so callers can read its document moniker, reach the code window's
 * text views, subscribe to frame notifications, and show, close or retitle the frame. The frame is
 * held both as IVsWindowFrame and as IVsWindowFrame2 for the wrapper's whole life. Every shell
 * call that returns an HRESULT goes through ThrowOnFailure, so failures reach callers as
 * exceptions rather than return codes. Two wrappers compare equal when their frame objects do.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.VSIP;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public class WindowFrame : IWindowFrame, IEquatable<WindowFrame>
    {
        private readonly IVsWindowFrame frame;
        private readonly IVsWindowFrame2 frame2;

        public WindowFrame(IVsWindowFrame frame)
        {
            this.frame = frame;
            // The cast throws InvalidCastException when the frame does not also implement
            // IVsWindowFrame2, so a bad frame fails at construction rather than later at Advise or
            // Unadvise.
            this.frame2 = (IVsWindowFrame2) frame;
        }

        private readonly AbstractTextManager textManager;
        private readonly Microsoft.VisualStudio.Shell.IVsHierarchyItemManager hierarchyItemManager;
        private readonly IVsInfoBarUIFactory infoBarUIFactory;

        internal IVsWindowFrame Frame => this.frame;

        /// <summary>
        /// The editor form: views of the frame come through the text manager's adapters; the hierarchy item
        /// manager and info bar factory serve the frame's conflict info bars (GetHierarchyItemInfo, GetInfoBarHost).
        /// </summary>
        public WindowFrame(IVsWindowFrame frame, Microsoft.VisualStudio.Shell.IVsHierarchyItemManager hierarchyItemManager,
            IVsInfoBarUIFactory infoBarUIFactory, AbstractTextManager textManager)
            : this(frame)
        {
            this.textManager = textManager;
            this.hierarchyItemManager = hierarchyItemManager;
            this.infoBarUIFactory = infoBarUIFactory;
        }

        public ISubscription Subscribe(IWindowFrameEvents events)
        {
            return CookieBasedSubscription.Create<IVsWindowFrameNotify>(new VsWindowFrameNotifyAdapter(events), frame2.Advise, frame2.Unadvise);
        }

        IDisposable IWindowFrame.Subscribe(IWindowFrameEvents events)
        {
            return Subscribe(events);
        }

        public bool IsOnScreen()
        {
            int onScreen;
            NativeMethods.ThrowOnFailure(frame.IsOnScreen(out onScreen));
            return onScreen != 0;
        }

        /// <summary>
        /// A diff window (IVsDifferenceService) shows an IVsDifferenceCodeWindow.
        /// </summary>
        public bool IsDiffWindow()
        {
            return VsWindowFrameHelpers.GetCodeWindow(frame) is Microsoft.VisualStudio.Editor.IVsDifferenceCodeWindow;
        }

        /// <summary>
        /// A merge window that InternalMergeService opened and that is still open.
        /// </summary>
        public bool IsMergeWindow()
        {
            return MergeWindow.IsOpenMergeWindowFrame(frame);
        }

        public IInfoBarHost GetInfoBarHost()
        {
            object host;
            NativeMethods.ThrowOnFailure(frame.GetProperty((int)__VSFPROPID7.VSFPROPID_InfoBarHost, out host));
            return new InfoBarHost((IVsInfoBarHost)host, infoBarUIFactory);
        }

        /// <summary>
        /// The Solution Explorer item of the frame's document; null when the frame has none.
        /// </summary>
        public IHierarchyItemInfo GetHierarchyItemInfo()
        {
            object hierarchy, itemId;
            if (frame.GetProperty((int)__VSFPROPID.VSFPROPID_Hierarchy, out hierarchy) != VSConstants.S_OK || !(hierarchy is IVsHierarchy)
                || frame.GetProperty((int)__VSFPROPID.VSFPROPID_ItemID, out itemId) != VSConstants.S_OK || itemId == null)
                return null;
            return HierarchyItemInfo.Create(hierarchyItemManager, (IVsHierarchy)hierarchy, unchecked((uint)Convert.ToInt64(itemId)));
        }

        public string GetDocumentName()
        {
            object result;
            int hr = frame.GetProperty((int)__VSFPROPID.VSFPROPID_pszMkDocument, out result);
            NativeMethods.ThrowOnFailure(hr);
            // Yields null when the property value is not a string.
            return result as string;
        }

        public ITextView GetPrimaryView()
        {
            // Returns null when no code window can be obtained from the frame; each successful
            // call builds a new TextView wrapper, so two calls give distinct objects.
            IVsCodeWindow codeWindow = VsWindowFrameHelpers.GetCodeWindow(frame);
            if (codeWindow == null)
                return null;
            IVsTextView primaryView;
            if (codeWindow.GetPrimaryView(out primaryView) == VSConstants.S_OK && primaryView != null) {
                return textManager != null ? textManager.TryCreateTextViewAdapter(primaryView) : new TextView(primaryView);
            }
            return null;
        }

        public ITextView GetLastActiveView()
        {
            IVsCodeWindow codeWindow = VsWindowFrameHelpers.GetCodeWindow(frame);
            if (codeWindow == null)
                return null;
            IVsTextView lastActiveView;
            if (codeWindow.GetLastActiveView(out lastActiveView) == VSConstants.S_OK && lastActiveView != null) {
                return textManager != null ? textManager.TryCreateTextViewAdapter(lastActiveView) : new TextView(lastActiveView);
            }
            return null;
        }

        /// <summary>
        /// The cookie returned here is the only handle Unadvise accepts, so callers keep it until
        /// they unsubscribe.
        /// </summary>
        public void Advise(IVsWindowFrameNotify notify, out uint cookie)
        {
            int result = frame2.Advise(notify, out cookie);
            NativeMethods.ThrowOnFailure(result);
        }

        public void Unadvise(uint cookie)
        {
            int result = frame2.Unadvise(cookie);
            NativeMethods.ThrowOnFailure(result);
        }

        public void Show()
        {
            int result = frame.Show();
            NativeMethods.ThrowOnFailure(result);
        }

        public void CloseNoSave()
        {
            int result = frame.CloseFrame(0x10100u);
            NativeMethods.ThrowOnFailure(result);
        }

        public void SetOwnerCaption(string caption)
        {
            int result = frame.SetProperty((int) __VSFPROPID.VSFPROPID_OwnerCaption, caption);
            NativeMethods.ThrowOnFailure(result);
        }

        public bool Equals(WindowFrame other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Compares the wrapped frame objects with object.Equals; GetHashCode uses the same
            // frame, so equal wrappers hash alike.
            return Equals(other.frame, frame);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != typeof (WindowFrame)) return false;
            return Equals((WindowFrame) obj);
        }

        public override int GetHashCode()
        {
            return frame.GetHashCode();
        }
    }
}

/*
 * Relays the text manager's view registration callbacks as .NET events. The constructor subscribes
 * through the COM connection point and keeps the cookie. Until Dispose unsubscribes with that
 * cookie, each opened or closed view raises TextViewRegistered or TextViewUnregistered.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using PriveLix.Utils;
using JetBrains.Annotations;

namespace PriveLix.VS {
	public class TextManagerObserver : IVsTextManagerEvents, IDisposable {

		public delegate void TextViewHandler(IVsTextView textView);

		public event TextViewHandler TextViewRegistered;
		public event TextViewHandler TextViewUnregistered;
		private readonly IVsTextManager textManager;
		/// <summary>
		/// The cookie returned by Advise. Unadvise needs it to remove this sink.
		/// </summary>
		private uint textManagerEventCookie;

		#region Constructor

		public TextManagerObserver([NotNull] IVsTextManager textManager) {
			this.textManager = textManager;
			GetTextManagerConnectionPoint().Advise(this, out textManagerEventCookie);
		}

		#endregion

		#region IDisposable Members

		public void Dispose() {
			this.GetTextManagerConnectionPoint().Unadvise(this.textManagerEventCookie);
		}

		#endregion

		#region IVsTextManagerEvents Members

		public void OnRegisterView(IVsTextView pView) {
            // Handler exceptions are logged rather than passed back into the editor's COM
            // callback. With no subscribers, nothing happens.
            try {
                if (TextViewRegistered != null) {
                    TextViewRegistered(pView);
                }
            } catch (Exception exception) {
                Log.ReportException(exception);
            }
        }

		public void OnUnregisterView(IVsTextView pView) {
            try {
                if (TextViewUnregistered != null) {
                    TextViewUnregistered(pView);
                }
            } catch (Exception exception) {
                Log.ReportException(exception);
            }
		}

		/// <summary>
		/// These interface members do nothing here.
		/// </summary>
		public void OnRegisterMarkerType(int iMarkerType) {
		}

		public void OnUserPreferencesChanged(VIEWPREFERENCES[] pViewPrefs, FRAMEPREFERENCES[] pFramePrefs, LANGPREFERENCES[] pLangPrefs, FONTCOLORPREFERENCES[] pColorPrefs) {
		}

		#endregion

        /// <summary>
        /// The connection point is looked up again on each call. The cast throws if the text
        /// manager is not a connection point container, and the IVsTextManagerEvents GUID picks the
        /// point.
        /// </summary>
        private IConnectionPoint GetTextManagerConnectionPoint() {
            IConnectionPointContainer container = (IConnectionPointContainer)textManager;
            Guid eventsGuid = typeof(IVsTextManagerEvents).GUID;
            IConnectionPoint result;

            container.FindConnectionPoint(ref eventsGuid, out result);
            return result;
        }
    }
}

/*
 * Turns the separate advise and unadvise method pairs of several Visual Studio shell interfaces
 * into ISubscription values. Each extension method passes the sink and the target's own advise and
 * unadvise methods to CookieBasedSubscription.Create. The caller holds only the returned
 * ISubscription and calls Unsubscribe on it to end the subscription, as ThunkedUIDataSource does
 * in Disconnect. The methods differ only in the interface they extend and the sink type they
 * accept.
 */
using Microsoft.VisualStudio.Shell.Interop;

namespace PriveLix.VS
{
    internal static class VsEventsSubscriptionExtensions
    {
        #region IVsInfoBarUIElement

        /// <summary>
        /// Two overloads share the name Subscribe, one here and one for IVsWindowFrame2. Which one
        /// is used depends on the type of the receiver and the sink.
        /// </summary>
        public static ISubscription Subscribe(this IVsInfoBarUIElement uiElement, IVsInfoBarUIEvents pSink)
        {
            return CookieBasedSubscription.Create(
                pSink,
                uiElement.Advise,
                uiElement.Unadvise);
        }

        #endregion

        #region IVsShell

        /// <summary>
        /// Shell property events and broadcast messages each have their own advise pair on
        /// IVsShell, so each gets its own subscription.
        /// </summary>
        public static ISubscription SubscribeShellPropertyChanges(this IVsShell shell, IVsShellPropertyEvents pSink)
        {
            return CookieBasedSubscription.Create(
                pSink,
                shell.AdviseShellPropertyChanges,
                shell.UnadviseShellPropertyChanges);
        }

        public static ISubscription SubscribeBroadcastMessages(this IVsShell shell, IVsBroadcastMessageEvents pSink)
        {
            return CookieBasedSubscription.Create(
                pSink,
                shell.AdviseBroadcastMessages,
                shell.UnadviseBroadcastMessages);
        }

        #endregion

        #region IVsSolution

        public static ISubscription SubscribeSolutionEvents(this IVsSolution solution, IVsSolutionEvents pSink)
        {
            return CookieBasedSubscription.Create(
                pSink,
                solution.AdviseSolutionEvents,
                solution.UnadviseSolutionEvents);
        }

        #endregion

        #region IVsTrackProjectDocuments2

        /// <summary>
        /// The sink is advised on the IVsTrackProjectDocuments2 instance passed in, so Unsubscribe
        /// undoes the advise on that same instance.
        /// </summary>
        public static ISubscription SubscribeTrackProjectDocumentsEvents(this IVsTrackProjectDocuments2 trackProjectDocuments, IVsTrackProjectDocumentsEvents2 pEventSink)
        {
            return CookieBasedSubscription.Create(
                pEventSink,
                trackProjectDocuments.AdviseTrackProjectDocumentsEvents,
                trackProjectDocuments.UnadviseTrackProjectDocumentsEvents);
        }

        #endregion

        #region IVsRunningDocumentTable

        public static ISubscription SubscribeRunningDocTableEvents(this IVsRunningDocumentTable rdt, IVsRunningDocTableEvents pSink)
        {
            return CookieBasedSubscription.Create(
                pSink,
                rdt.AdviseRunningDocTableEvents,
                rdt.UnadviseRunningDocTableEvents);
        }

        #endregion

        #region IVsMonitorSelection

        public static ISubscription SubscribeSelectionEvents(this IVsMonitorSelection monitorSelection, IVsSelectionEvents pSink)
        {
            return CookieBasedSubscription.Create(
                pSink,
                monitorSelection.AdviseSelectionEvents,
                monitorSelection.UnadviseSelectionEvents);
        }

        #endregion

        #region IVsUICollection

        public static ISubscription SubscribeCollectionChangeEvents(this IVsUICollection uICollection, IVsUICollectionChangeEvents pAdvise)
        {
            return CookieBasedSubscription.Create(
                pAdvise,
                uICollection.AdviseCollectionChangeEvents,
                uICollection.UnadviseCollectionChangeEvents);
        }

        #endregion

        #region IVsUIDataSource

        /// <summary>
        /// ThunkedUIDataSource's constructor uses this to attach its EventSink to the data source
        /// it wraps.
        /// </summary>
        public static ISubscription SubscribePropertyChangeEvents(this IVsUIDataSource uIDataSource, IVsUIDataSourcePropertyChangeEvents pAdvise)
        {
            return CookieBasedSubscription.Create(
                pAdvise,
                uIDataSource.AdvisePropertyChangeEvents,
                uIDataSource.UnadvisePropertyChangeEvents);
        }

        #endregion

        #region IVsWindowFrame2

        /// <summary>
        /// This uses IVsWindowFrame2's Advise and Unadvise pair with an IVsWindowFrameNotify sink.
        /// </summary>
        public static ISubscription Subscribe(this IVsWindowFrame2 frame, IVsWindowFrameNotify pNotify)
        {
            return CookieBasedSubscription.Create(
                pNotify,
                frame.Advise,
                frame.Unadvise);
        }

        #endregion
    }
}

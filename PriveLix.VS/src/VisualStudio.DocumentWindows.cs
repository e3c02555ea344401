/*
 * The document windows and info bars of VS that the host interface hands out: the running document table's events,
 * the open document window frames and a notice for each new one (IVsUIShell7 window frame events), and the info bar
 * host of the main window with a notice when the shell reports it (shell property events). The VS subscriptions are
 * made when the first handler comes and ended when the last one goes, or when VisualStudio is disposed.
 */
using System;
using System.Linq;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    internal partial class VisualStudio : IVsWindowFrameEvents, IVsShellPropertyEvents
    {
        private DocumentTableAdapter _documentTable;
        private EventHandler<DocumentWindowFrameCreatedEventArgs> _documentWindowFrameCreated;
        private ISubscription _windowFrameEventsSubscription;
        private EventHandler _mainWindowInfoBarHostChanged;
        private ISubscription _shellPropertySubscription;

        public IDocumentTable DocumentTable
        {
            get
            {
                if (_documentTable == null)
                {
                    _documentTable = new DocumentTableAdapter(_services.RunningDocumentTable);
                    _documentTable.ConnectEvents();
                }
                return _documentTable;
            }
        }

        private IVsInfoBarUIFactory InfoBarUIFactory
        {
            get { return (IVsInfoBarUIFactory)_services.ServiceContainer.GetService(typeof(SVsInfoBarUIFactory)); }
        }

        private WindowFrame CreateWindowFrame(IVsWindowFrame frame)
        {
            return new WindowFrame(frame, _services.ServiceContainer.GetCompositionService<IVsHierarchyItemManager>(), InfoBarUIFactory, _textManager);
        }

        public IWindowFrame[] GetDocumentWindowFrames()
        {
            return _services.UIShell.GetDocumentWindows().Select(frame => (IWindowFrame)CreateWindowFrame(frame)).ToArray();
        }

        public event EventHandler<DocumentWindowFrameCreatedEventArgs> DocumentWindowFrameCreated
        {
            add
            {
                if (_windowFrameEventsSubscription == null)
                    _windowFrameEventsSubscription = ((IVsUIShell7)_services.UIShell).SubscribeWindowFrameEvents(this);
                _documentWindowFrameCreated += value;
            }
            remove
            {
                _documentWindowFrameCreated -= value;
                if (_documentWindowFrameCreated == null && _windowFrameEventsSubscription != null)
                {
                    _windowFrameEventsSubscription.Dispose();
                    _windowFrameEventsSubscription = null;
                }
            }
        }

        /// <summary>
        /// Null while the main window has no info bar host (VS still starting, or in its zombie state).
        /// </summary>
        public IInfoBarHost GetMainWindowInfoBarHost()
        {
            object host;
            if (_services.Shell.GetProperty((int)__VSSPROPID7.VSSPROPID_MainWindowInfoBarHost, out host) != VSConstants.S_OK || !(host is IVsInfoBarHost))
                return null;
            return new InfoBarHost((IVsInfoBarHost)host, InfoBarUIFactory);
        }

        public event EventHandler MainWindowInfoBarHostChanged
        {
            add
            {
                if (_shellPropertySubscription == null)
                    _shellPropertySubscription = _services.Shell.SubscribeShellPropertyChanges(this);
                _mainWindowInfoBarHostChanged += value;
            }
            remove
            {
                _mainWindowInfoBarHostChanged -= value;
                if (_mainWindowInfoBarHostChanged == null && _shellPropertySubscription != null)
                {
                    _shellPropertySubscription.Dispose();
                    _shellPropertySubscription = null;
                }
            }
        }

        void IVsWindowFrameEvents.OnFrameCreated(IVsWindowFrame frame)
        {
            try
            {
                object type;
                if (frame.GetProperty((int)__VSFPROPID.VSFPROPID_Type, out type) == VSConstants.S_OK
                    && Convert.ToInt32(type) == (int)__WindowFrameTypeFlags.WINDOWFRAMETYPE_Document)
                    _documentWindowFrameCreated?.Invoke(this, new DocumentWindowFrameCreatedEventArgs(CreateWindowFrame(frame)));
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }

        void IVsWindowFrameEvents.OnFrameDestroyed(IVsWindowFrame frame)
        {
        }

        void IVsWindowFrameEvents.OnFrameIsVisibleChanged(IVsWindowFrame frame, bool newIsVisible)
        {
        }

        void IVsWindowFrameEvents.OnFrameIsOnScreenChanged(IVsWindowFrame frame, bool newIsOnScreen)
        {
        }

        void IVsWindowFrameEvents.OnActiveFrameChanged(IVsWindowFrame oldFrame, IVsWindowFrame newFrame)
        {
        }

        int IVsShellPropertyEvents.OnShellPropertyChange(int propid, object var)
        {
            try
            {
                // The main window's info bar host comes with the main window, which shows when VS leaves its zombie state.
                if (propid == (int)__VSSPROPID7.VSSPROPID_MainWindowInfoBarHost
                    || (propid == (int)__VSSPROPID.VSSPROPID_Zombie && var is bool && !(bool)var))
                    _mainWindowInfoBarHostChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
            return VSConstants.S_OK;
        }

        private void DisconnectDocumentWindowEvents()
        {
            if (_windowFrameEventsSubscription != null)
            {
                _windowFrameEventsSubscription.Dispose();
                _windowFrameEventsSubscription = null;
            }

            if (_shellPropertySubscription != null)
            {
                _shellPropertySubscription.Dispose();
                _shellPropertySubscription = null;
            }

            if (_documentTable != null)
            {
                _documentTable.DisconnectEvents();
                _documentTable = null;
            }
        }
    }
}

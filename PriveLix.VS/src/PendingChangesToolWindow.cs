/*
 * Hosts the pending changes view in a Visual Studio tool window and routes commands to it.
 * CreateFromPersistanceSlot creates the frame with this object as its UI element pane, adds the
 * toolbar, key binding and icon, and registers the pane with selection tracking. Selection
 * tracking comes from SetUIElementSite, so the site must be set before that final step runs.
 * Assigning ViewModel builds a new PendingChangesView, which the content control displays through
 * a binding on View, and the View setter moves every event subscription from the old view to the
 * new one. Selection changes restart a short timer that groups command UI refreshes, and
 * QueryStatus and Exec handle the next and previous difference commands.
 */
namespace PriveLix.VS
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Forms;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Imaging;
    using Microsoft.VisualStudio.OLE.Interop;
    using Microsoft.VisualStudio.Shell.Interop;
    using PriveLix.Utils;
    using PriveLix.VS.Interface;

    [Guid("92755723-0816-4623-955B-8AA705BF0237")]
    public class PendingChangesToolWindow : ObservableObject, IVsUIElementPane, IPendingChangesWindow, IOleCommandTarget, IDisposable
    {
        /// <summary>
        /// Holds the same GUID as the class attribute. It is passed by ref to FindToolWindow in
        /// Activate to locate the frame created under that slot.
        /// </summary>
        public static Guid PersistanceGuid = new Guid("92755723-0816-4623-955B-8AA705BF0237");

        /// <summary>
        /// The toolbar and context menu ids are resolved within Guids.CommandSet_guid. The two
        /// difference command ids are matched only within GUID_VSStandardCommandSet97.
        /// </summary>
        private const uint ToolbarId = 1905;
        private const int ContextMenuId = 1906;
        private const uint NextDifferenceCommandId = 279;
        private const uint PreviousDifferenceCommandId = 280;
        private const int ToolbarHostPropertyId = -5008;
        private const int KeyBindingGuidPropertyId = -4007;

        private IVsTrackSelectionEx trackSelection;
        private readonly IVsUIShell vsUIShell;
        private readonly Action primaryAction;
        private readonly Action secondaryAction;
        private readonly System.Windows.Controls.ContentControl contentControl;
        /// <summary>
        /// A WinForms timer, so Tick runs on the UI thread. It starts disabled,
        /// PostponeCommandStateUpdate starts it, and UpdateCommandState stops it, so each burst of
        /// changes produces a single tick.
        /// </summary>
        private Timer commandStateUpdateTimer = new Timer { Interval = 100, Enabled = false };

        public IPendingChangesViewModel ViewModel
        {
            get => this.viewModel;
            set
            {
                // A new view is built only when SetProperty reports a real change, so assigning
                // the same view model again keeps the existing view. Assigning null removes the
                // view.
                if (SetProperty(ref this.viewModel, value))
                {
                    if (this.viewModel != null)
                    {
                        this.View = new PendingChangesView(this.viewModel);
                    }
                    else
                    {
                        this.View = null;
                    }
                }
            }
        }

        public PendingChangesToolWindow(IVsUIShell vsUIShell, Action primaryAction, Action secondaryAction)
        {
            this.vsUIShell = vsUIShell;
            this.primaryAction = primaryAction;
            this.secondaryAction = secondaryAction;

            // Not focusable, so keyboard focus goes to the hosted view instead of this wrapper.
            this.contentControl = new System.Windows.Controls.ContentControl
            {
                Focusable = false
            };

            this.viewModel = null;
            this.view = null;

            this.commandStateUpdateTimer.Tick += this.OnCommandStateUpdateTimerTick;

            // Content is bound to this object's View property. This binding is how a view assigned
            // in the View setter appears in the pane without touching contentControl directly.
            BindingOperations.SetBinding(contentControl, System.Windows.Controls.ContentControl.ContentProperty,
                new System.Windows.Data.Binding("View") { Source = this });
        }

        public PendingChangesView View
        {
            get => this.view;
            private set
            {
                // Handlers are detached from the old view before the swap, so a discarded view can
                // no longer trigger the actions, the context menu or command updates.
                if (!ReferenceEquals(this.view, value))
                {
                    if (this.view != null)
                    {
                        this.view.PrimaryAction -= this.primaryAction;
                        this.view.SecondaryAction -= this.secondaryAction;
                        this.view.ShowContextMenu -= this.OnShowContextMenu;
                        this.view.SelectionChanged -= this.OnSelectionChanged;
                    }

                    SetProperty(ref this.view, value);

                    if (this.view != null)
                    {
                        this.view.PrimaryAction += this.primaryAction;
                        this.view.SecondaryAction += this.secondaryAction;
                        this.view.ShowContextMenu += this.OnShowContextMenu;
                        this.view.SelectionChanged += this.OnSelectionChanged;
                    }
                }
            }
        }

        public void GoToNext()
        {
            if (this.view != null)
                this.view.GoToNext();
        }

        public void GoToPrevious()
        {
            if (this.view != null)
                this.view.GoToPrevious();
        }

        public void Activate()
        {
            // Any failing HRESULT from the lookup or from Show is turned into an exception.
            var hr = this.vsUIShell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fFindFirst, ref PersistanceGuid, out var windowFrame);
            ErrorHandler.ThrowOnFailure(hr);
            hr = windowFrame.Show();
            ErrorHandler.ThrowOnFailure(hr);
        }

        public int CreateFromPersistanceSlot(Guid guidPersistanceSlot)
        {
            var guidPackage = Guid.Empty;
            var physicalView = new int[1];

            // The flags ask for a new, force-created frame that can host a toolbar. This object is
            // passed as the pane, and the empty GUID fills both the package and command UI GUID
            // arguments.
            var hr = this.vsUIShell.CreateToolWindow((uint)(__VSCREATETOOLWIN.CTW_fInitNew | __VSCREATETOOLWIN.CTW_fForceCreate | __VSCREATETOOLWIN.CTW_fToolbarHost),
                0,
                this,
                ref guidPackage,
                ref guidPersistanceSlot,
                ref guidPackage,
                null,
                "Pending Changes",
                physicalView,
                out var frame);
            if (ErrorHandler.Failed(hr))
                return hr;

            frame.GetProperty(ToolbarHostPropertyId, out var objHost);
            if (ErrorHandler.Failed(hr))
                return hr;

            // The toolbar is added at the top only when the frame supplies a toolbar host. A null
            // host skips that step without error.
            var host = (IVsToolWindowToolbarHost)objHost;
            if (host != null)
            {
                var commandSet = Guids.CommandSet_guid;

                hr = host.AddToolbar(VSTWT_LOCATION.VSTWT_TOP, ref commandSet, ToolbarId);
                if (ErrorHandler.Failed(hr))
                    return hr;
            }

            // We want to receive keyboard event even when the code editor has the focus
            var pendingChangesKeyBindingGuid = Guids.PendingChangesKeyBinding_guid;
            hr = frame.SetGuidProperty(KeyBindingGuidPropertyId,
                ref pendingChangesKeyBindingGuid);
            if (ErrorHandler.Failed(hr))
                return hr;

            // The frame icon is set without checking for a result.
            VsWindowFrameHelpers.SetWindowFrameIcon(frame, KnownMonikers.FilterPendingChanges);

            // Publishes this object as the SEID_ResultList element for selection tracking.
            // trackSelection is assigned only in SetUIElementSite, so it is null if the site was
            // never set.
            hr = this.trackSelection.OnElementValueChange((uint)VSConstants.VSSELELEMID.SEID_ResultList, 0, this);
            if (ErrorHandler.Failed(hr))
                return hr;

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Dispose can run more than once, for example through CloseUIElementPane, because every
        /// step checks for null first. It clears the backing field directly and does not go through
        /// the View setter.
        /// </summary>
        public void Dispose()
        {
            if (this.view != null)
            {
                this.view.PrimaryAction -= this.primaryAction;
                this.view.SecondaryAction -= this.secondaryAction;
                this.view.ShowContextMenu -= this.OnShowContextMenu;
                this.view.SelectionChanged -= this.OnSelectionChanged;
                this.view = null;
            }

            if (this.commandStateUpdateTimer != null)
            {
                this.commandStateUpdateTimer.Dispose();
                this.commandStateUpdateTimer = null;
            }
        }

        #region IVsUIElementPane members

        public int SetUIElementSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider)
        {
            // Despite its name, ppvObject holds the service GUID and riid holds the interface
            // GUID.
            var ppvObject = typeof(SVsTrackSelectionEx).GUID;
            var riid = typeof(IVsTrackSelectionEx).GUID;
            var hr = serviceProvider.QueryService(ref ppvObject, ref riid, out var unkOwner);
            ErrorHandler.ThrowOnFailure(hr);

            // QueryService returns a raw IUnknown pointer. It is wrapped in a runtime callable
            // wrapper, and then the reference that QueryService added to the pointer is released.
            this.trackSelection = (IVsTrackSelectionEx)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(unkOwner);
            System.Runtime.InteropServices.Marshal.Release(unkOwner);

            return VSConstants.S_OK;
        }

        public int TranslateUIElementAccelerator(MSG[] lpmsg)
        {
            // Always let the parent window do command translation
            return VSConstants.S_FALSE;
        }

        /// <summary>
        /// No pane state is saved or restored. Both methods report success without reading or
        /// writing the stream.
        /// </summary>
        public int SaveUIElementState(IStream pstream)
        {
            return VSConstants.S_OK;
        }

        public int LoadUIElementState(IStream pstream)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Suggests a 150 by 150 default size, written only when the caller supplies at least one
        /// SIZE slot.
        /// </summary>
        public int GetDefaultUIElementSize(SIZE[] size)
        {
            if (size.Length >= 1)
            {
                size[0].cx = 150;
                size[0].cy = 150;
            }
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Returns the same ContentControl on every call, so the shell always hosts the single
        /// control built in the constructor.
        /// </summary>
        public int CreateUIElementPane(out object punkUIElement)
        {
            punkUIElement = this.contentControl;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Closing the pane disposes this object, which detaches the view's events and releases the
        /// timer.
        /// </summary>
        public int CloseUIElementPane()
        {
            this.Dispose();
            return VSConstants.S_OK;
        }

        #endregion /* IVsUIElementPane */

        #region IOleCommandTarget members

        public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            // Only single-command queries are answered. Any other count is logged and rejected
            // with E_INVALIDARG before prgCmds is touched.
            if (cCmds != 1)
            {
                Log.Error("Request status for multiple commands");
                return VSConstants.E_INVALIDARG;
            }

            // The flags are cleared before the group check, so an unknown group or unsupported
            // command leaves no stale flags behind.
            prgCmds[0].cmdf = 0;

            if (pguidCmdGroup != VSConstants.GUID_VSStandardCommandSet97)
                return (int)Constants.OLECMDERR_E_UNKNOWNGROUP;

            var commandID = prgCmds[0].cmdID;

            try
            {
                // Both difference commands are always reported as supported but are enabled only
                // when a view model exists and IsGoToAvailable is true. For example, with no view
                // model the command shows as supported but disabled.
                if (commandID == NextDifferenceCommandId
                 || commandID == PreviousDifferenceCommandId)
                {
                    prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED);

                    if (this.viewModel != null && this.viewModel.IsGoToAvailable)
                        prgCmds[0].cmdf |= (uint)(OLECMDF.OLECMDF_ENABLED);
                }
                else
                {
                    return (int)Constants.OLECMDERR_E_NOTSUPPORTED;
                }
            }
            catch (Exception exception)
            {
                Log.ReportException(exception);
            }

            return VSConstants.S_OK;
        }

        public int Exec(ref Guid pguidCmdGroup, uint nCmdId, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            try
            {
                if (pguidCmdGroup != VSConstants.GUID_VSStandardCommandSet97)
                    return (int)Constants.OLECMDERR_E_UNKNOWNGROUP;

                // Both commands do nothing when no view is attached, and they still report S_OK.
                switch (nCmdId)
                {
                    case NextDifferenceCommandId:
                        if (this.view != null)
                            this.view.GoToNext();
                        break;

                    case PreviousDifferenceCommandId:
                        if (this.view != null)
                            this.view.GoToPrevious();
                        break;

                    default:
                        return (int)Constants.OLECMDERR_E_NOTSUPPORTED;
                }
            }
            catch (Exception exception)
            {
                Log.ReportException(exception);
            }

            return VSConstants.S_OK;
        }

        #endregion /* IOleCommandTarget */

        #region Private Methods

        /// <summary>
        /// Stopping and starting again resets the countdown. With a 100 ms interval, selection
        /// changes 50 ms apart keep delaying the refresh, which runs once 100 ms after the last
        /// change.
        /// </summary>
        private void PostponeCommandStateUpdate()
        {
            this.commandStateUpdateTimer.Stop();
            this.commandStateUpdateTimer.Start();
        }

        private void OnCommandStateUpdateTimerTick(object sender, EventArgs eventArgs)
        {
            this.UpdateCommandState();
        }

        private void UpdateCommandState()
        {
            // Stopping first makes each tick a one-shot. It also cancels a pending delayed refresh
            // when the context menu forces an immediate one.
            this.commandStateUpdateTimer.Stop();
            // A nonzero argument asks the shell to refresh command states now, which in turn calls
            // QueryStatus.
            this.vsUIShell.UpdateCommandUI(fImmediateUpdate: 1);
        }


        private void OnSelectionChanged()
        {
            this.PostponeCommandStateUpdate();
        }

        private void OnShowContextMenu(Point point)
        {
            // Command states are refreshed synchronously so the menu items reflect the current
            // selection before the menu appears.
            this.UpdateCommandState();

            // The point is converted from view coordinates to screen coordinates and truncated to
            // short, as POINTS requires. For example, an X of 812.6 becomes 812.
            var screenPoint = this.view.PointToScreen(point);
            var pos = new POINTS[1];
            pos[0].x = (short)screenPoint.X;
            pos[0].y = (short)screenPoint.Y;

            var menuGroup = Guids.CommandSet_guid;
            this.vsUIShell.ShowContextMenu(0, ref menuGroup, ContextMenuId, pos, null);
        }

        #endregion /* Private Methods */

        #region Private Fields

        /// <summary>
        /// Backing fields for ViewModel and View. The constructor and Dispose also assign them
        /// directly.
        /// </summary>
        private IPendingChangesViewModel viewModel;
        private PendingChangesView view;

        #endregion /* Private Fields */
    }
}

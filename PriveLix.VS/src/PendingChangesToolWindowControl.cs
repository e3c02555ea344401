/*
 * Hosts the pending-changes list as a Visual Studio tool window pane and turns shell commands and
 * list input into events for the window's owner. CreateFromPersistanceSlot builds the frame,
 * toolbar and icon and registers the control as the result list, using the selection tracking
 * service stored by SetSite. CreatePaneWindow then reparents the control into the frame. Copy and
 * next/previous location arrive through QueryStatus and Exec and go to subscribed handlers, while
 * Enter and double-click raise PrimaryAction or SecondaryAction. Selection changes restart a timer
 * so command state refreshes once per burst, and Update keeps its own reload from restarting it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.VSIP;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using PriveLix.VS.UI;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace PriveLix.VS {
    /// <summary>
    /// The GUID matches PersistanceGuid, which Activate passes to FindToolWindow to locate this
    /// window.
    /// </summary>
    [Guid("92755723-0816-4623-955B-8AA705BF0237")]
    public class PendingChangesToolWindowControl : UserControl, IVsWindowPane, IPendingChangesWindow, IOleCommandTarget {
        public static Guid PersistanceGuid = new Guid("92755723-0816-4623-955B-8AA705BF0237");

        private const string FrameTitle = "Pending Changes";

        /// <summary>
        /// Command IDs compared against commands of the GUID_VSStandardCommandSet97 group in
        /// QueryStatus and Exec.
        /// </summary>
        private const uint CmdIdCopy = 15;
        private const uint CmdIdNextLocation = 279;
        private const uint CmdIdPreviousLocation = 280;
        /// <summary>
        /// Element ID passed to OnElementValueChange when registering this control as the result
        /// list.
        /// </summary>
        private const uint SeidResultList = 6;

        /// <summary>
        /// Raised by Enter or by a double-click without Alt; SecondaryAction is raised by
        /// Ctrl+Enter or Alt+double-click. When no handler is attached, the input is ignored.
        /// </summary>
        public event MethodInvoker PrimaryAction;
        public event MethodInvoker SecondaryAction;
        /// <summary>
        /// Asked whether next/previous location are enabled; with several subscribers, only the
        /// last handler's return value counts.
        /// </summary>
        public event PendingChangesGoToQueryStatusHandler PendingChangesGoToQueryStatus;
        public event MethodInvoker PendingChangesGoToPreviousExec;
        public event MethodInvoker PendingChangesGoToNextExec;
        /// <summary>
        /// Having any subscriber is enough for Copy to show as enabled.
        /// </summary>
        public event EventHandler PendingChangesCopy;

        #region Private state

        private PendingChangesListView listView;
        private IContainer components;

        private IVsWindowFrame windowFrame;
        /// <summary>
        /// Set in SetSite and used by CreateFromPersistanceSlot, so SetSite must have run before
        /// that method reaches its last step.
        /// </summary>
        private IVsTrackSelectionEx trackSelection;

        /// <summary>
        /// Debounce timer: each selection change restarts it, and it fires once only after 100 ms
        /// pass with no further change.
        /// </summary>
        private readonly Timer commandStateUpdateTimer = new Timer {
            Interval = 100,
            Enabled = false
        };

        private readonly IVsUIShell vsUIShell;
        private readonly IUIHost uiHost;

        /// <summary>
        /// True only while Update reloads the list, so selection events raised by that reload do
        /// not start the timer.
        /// </summary>
        private bool suppressCommandStateUpdate = false;

        #endregion

        /// <summary>
        /// Applies the host's font and colors at once, and again whenever SettingsChanged fires.
        /// </summary>
        public PendingChangesToolWindowControl(IVsUIShell vsUIShell, IUIHost uiHost) {
            this.vsUIShell = vsUIShell;
            this.uiHost = uiHost;
            this.InitializeComponent();
            UpdateUISettings();

            uiHost.SettingsChanged += OnUISettingsChanged;
            commandStateUpdateTimer.Tick += OnCommandStateUpdateTimerTick;
        }

        #region IPendingChangesWindow members

        public void SetStatusImages(ImageList imageList) {
            this.listView.StateImageList = imageList;
        }

        public void SetItemImages(ImageList imageList) {
            this.listView.SmallImageList = imageList;
        }

        /// <summary>
        /// The finally block clears the suppression flag even if the reload throws. Afterwards, one
        /// UpdateCommandUI call with 0 lets the shell refresh command state in its own time instead
        /// of waiting for the timer.
        /// </summary>
        public void Update(IEnumerable<IPendingChangesItem> newItems, int[] newSelectedIndices, int newFocusIndex) {
            this.suppressCommandStateUpdate = true;
            try {
                this.listView.Update(newItems, newSelectedIndices, newFocusIndex);
            } finally {
                this.suppressCommandStateUpdate = false;
            }
            this.vsUIShell.UpdateCommandUI(0);
        }

        public void SelectItem(int index) {
            this.listView.SelectItem(index);
        }

        /// <summary>
        /// Copies the selection into a new array, so callers can keep it after the list changes.
        /// </summary>
        public int[] GetSelectedIndices() {
            int[] result = new int[this.listView.SelectedIndices.Count];
            this.listView.SelectedIndices.CopyTo(result, 0);
            return result;
        }

        public int GetFocusedIndex() {
            if (this.listView.FocusedItem == null) {
                return -1;
            }

            return this.listView.FocusedItem.Index;
        }

        /// <summary>
        /// Uses the selection when exactly one item is selected and the focused item otherwise. For
        /// example, selection {2, 7} with focus on 7 gives 7, and no focus gives -1.
        /// </summary>
        public int GetCurrentIndex() {
            int[] selectedIndices = GetSelectedIndices();
            if (selectedIndices.Length == 1) {
                return selectedIndices[0];
            }

            return GetFocusedIndex();
        }

        /// <summary>
        /// Creates the tool window if it does not exist yet, then shows it; a failed HRESULT at
        /// either step becomes an exception.
        /// </summary>
        public void Activate() {            
            IVsWindowFrame frame;
            int result = this.vsUIShell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fForceCreate, ref PersistanceGuid, out frame);
            NativeMethods.ThrowOnFailure(result);

            result = frame.Show();
            NativeMethods.ThrowOnFailure(result);
        }

		#endregion

		#region IVsWindowPane and IOleCommandTarget members

		/// <summary>
		/// Each step returns the first failing HRESULT and skips the rest. For example, a toolbar
		/// failure means the icon is never set and the result list is never registered.
		/// </summary>
		public int CreateFromPersistanceSlot(Guid guidPersistanceSlot) {
            Guid empty = Guid.Empty;
            int[] ptr = new int[1];
            int result = this.vsUIShell.CreateToolWindow(
                (uint)__VSCREATETOOLWIN.CTW_fForceCreate | (uint)__VSCREATETOOLWIN.CTW_fHasBorder | (uint)__VSCREATETOOLWIN.CTW_fToolbarHost,
                0,
                this,
                ref empty,
                ref guidPersistanceSlot,
                ref empty,
                null,
                FrameTitle,
                ptr,
                out windowFrame);

            if (NativeMethods.Failed(result)) {
                return result;
            }

            object toolbarHostObj;
            windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_ToolbarHost, out toolbarHostObj);

            // When the frame gives no toolbar host, the toolbar step is skipped and setup
            // continues.
            IVsToolWindowToolbarHost toolbarHost = (IVsToolWindowToolbarHost)toolbarHostObj;
            if (toolbarHost != null) {
                Guid toolbarCmdSet = Guids.CommandSet;
                result = toolbarHost.AddToolbar(VSTWT_LOCATION.VSTWT_TOP, ref toolbarCmdSet, (uint)Commands.PendingChangesToolbar);
                if (NativeMethods.Failed(result)) {
                    return result;
                }
            }

            Guid cmdUIGuid = new Guid("{8997B46C-3897-4D82-8579-FC00D8BB918A}");
            result = this.windowFrame.SetGuidProperty((int)__VSFPROPID.VSFPROPID_CmdUIGuid, ref cmdUIGuid);
            if (NativeMethods.Failed(result)) {
                return result;
            }

            // Uses image 0 of the pending-changes bitmap strip as the frame icon.
            result = SetWindowFrameIcon(this.windowFrame, UI.Resources.Bitmap_PendingChanges, 0);
            if (NativeMethods.Failed(result)) {
                return result;
            }

            // Register as the result list (needed when using the tool window for the first time)
            result = this.trackSelection.OnElementValueChange(SeidResultList, 0, this);
            if (NativeMethods.Failed(result)) {
                return result;
            }

            return NativeMethods.S_OK;
        }

        /// <summary>
        /// Sets the resource ID first and then the index within it, stopping at the first failure.
        /// </summary>
        private static int SetWindowFrameIcon(IVsWindowFrame windowFrame, int bitmapResource, int bitmapId) {
            int result = windowFrame.SetProperty((int)__VSFPROPID.VSFPROPID_BitmapResource, bitmapResource);
            if (NativeMethods.Failed(result)) {
                return result;
            }

            result = windowFrame.SetProperty((int)__VSFPROPID.VSFPROPID_BitmapIndex, bitmapId);
            if (NativeMethods.Failed(result)) {
                return result;
            }

            return NativeMethods.S_OK;
        }

        /// <summary>
        /// Also disposes the timer, so it no longer ticks into the shell after the pane closes.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (this.components != null) {
                    components.Dispose();
                }
                commandStateUpdateTimer.Dispose();
                uiHost.SettingsChanged -= OnUISettingsChanged;
            }
            base.Dispose(disposing);
        }

        public IVsWindowFrame Frame {
            get { return this.windowFrame; }
            // Assigning a frame sets its caption to FrameTitle right away; a null frame is stored
            // without a caption update.
            set {
                this.windowFrame = value;
                this.UpdateFrameTitle();
            }
        }

        /// <summary>
        /// The list is anchored only to the top and left, so it does not follow resizing by itself
        /// and is sized here to the new client area.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e) {
            base.OnSizeChanged(e);
            this.listView.AdjustToParentClientSize(this.ClientSize);
        }

        #endregion
        #region Vanilla Windows Form designer

        /// <summary>
        /// Wires the list events that drive the context menu, the command-state refresh and the
        /// primary and secondary actions.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.listView = new PriveLix.VS.PendingChangesListView();
            this.SuspendLayout();
            // 
            // listView
            // 
            this.listView.Name = "listView";
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.Anchor =
                AnchorStyles.Top |
                AnchorStyles.Left;
            this.listView.TabIndex = 0;
            this.listView.ShowContextMenu += this.OnListViewShowContextMenu;
            this.listView.SelectedIndexChanged += this.OnListViewSelectedIndexChanged;
            this.listView.DoubleClick += this.OnListViewDoubleClick;
            this.listView.KeyDown += this.OnListViewKeyDown;
            // 
            // PendingChangesToolWindowControl
            // 
            this.Controls.Add(this.listView);
            this.Name = "PendingChangesToolWindowControl";
            this.Size = new System.Drawing.Size(227, 237);
            this.ResumeLayout(false);
        }

        #endregion
        #region Other IVsWindowPane and IOleCommandTarget methods

        /// <summary>
        /// Fetches the selection tracking service through the COM service provider and wraps the
        /// returned pointer as a managed object. A failed query throws instead of returning the
        /// HRESULT.
        /// </summary>
        public int SetSite(IServiceProvider serviceProvider) {
            Guid guidService = typeof(SVsTrackSelectionEx).GUID;
            Guid riid = typeof(IVsTrackSelectionEx).GUID;

            IntPtr ptr;
            int result = serviceProvider.QueryService(ref guidService, ref riid, out ptr);
            NativeMethods.ThrowOnFailure(result);

            try {
                this.trackSelection = (IVsTrackSelectionEx)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(ptr);
            } finally {
                System.Runtime.InteropServices.Marshal.Release(ptr);
            }
            return NativeMethods.S_OK;
        }

        /// <summary>
        /// S_FALSE tells the shell the message was not handled here, so normal key processing
        /// continues.
        /// </summary>
        public int TranslateAccelerator(MSG[] lpmsg) {
            return NativeMethods.S_FALSE;
        }

        /// <summary>
        /// No view state is persisted; both calls report success without touching the stream.
        /// </summary>
        public int SaveViewState(IStream pStream) {
            return NativeMethods.S_OK;
        }

        public int LoadViewState(IStream pStream) {
            return NativeMethods.S_OK;
        }

        /// <summary>
        /// Suggests 150 by 150 pixels when the shell passes at least one element.
        /// </summary>
        public int GetDefaultSize(SIZE[] size) {
            if (size.Length >= 1) {
                size[0].cx = 150;
                size[0].cy = 150;
            }
            return NativeMethods.S_OK;
        }

        /// <summary>
        /// Reading Handle creates the control's window if needed. The window is then reparented
        /// under the shell window and placed at the given rectangle without changing Z order or
        /// activation.
        /// </summary>
        public int CreatePaneWindow(IntPtr hwndParent, int x, int y, int cx, int cy, out IntPtr hwnd) {
            NativeMethods.SetParent(this.Handle, hwndParent);
            hwnd = this.Handle;
            NativeMethods.SetWindowPos(hwnd, IntPtr.Zero, x, y, cx, cy,
                NativeMethods.SWP_NOZORDER |
                NativeMethods.SWP_NOACTIVATE);
            return NativeMethods.S_OK;
        }

        /// <summary>
        /// Disposes the control along with its container and timer.
        /// </summary>
        public int ClosePane() {
            Dispose(true);

            return NativeMethods.S_OK;
        }

        #region QueryStatus and Exec

        /// <summary>
        /// Only single-command queries are answered. cmdf is cleared before the group check, so an
        /// unknown group or unsupported command reports no flags. If a handler throws, the
        /// exception is logged and S_OK is returned with the flags set so far, so next/previous
        /// shows as supported but disabled.
        /// </summary>
        public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText) {
            if (cCmds != 1) {
                Log.Error("Request status for multiple commands");
                return NativeMethods.E_INVALIDARG;
            }

            prgCmds[0].cmdf = 0;

            if (pguidCmdGroup != NativeMethods.GUID_VSStandardCommandSet97) {
                return NativeMethods.OLECMDERR_E_UNKNOWNGROUP;
            }

            uint cmdId = prgCmds[0].cmdID;

            try {
                switch (cmdId) {
                    case CmdIdCopy:
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
                        if (PendingChangesCopy != null) {
                            prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                        }
                        break;
                    case CmdIdNextLocation:
                    case CmdIdPreviousLocation:
                        prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
                        if (PendingChangesGoToQueryStatus != null && PendingChangesGoToQueryStatus()) {
                            prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                        }
                        break;
                    default:
                        return NativeMethods.OLECMDERR_E_NOTSUPPORTED;
                }
            } catch (Exception ex) {
                Log.ReportException(ex);
            }

            return NativeMethods.S_OK;
        }

        /// <summary>
        /// Routes the same three commands to their events. A command with no subscriber still
        /// returns S_OK, and exceptions from handlers are logged and also end with S_OK.
        /// </summary>
        public int Exec(ref Guid pguidCmdGroup, uint nCmdId, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut) {
            try {
                if (pguidCmdGroup != NativeMethods.GUID_VSStandardCommandSet97)
                    return NativeMethods.OLECMDERR_E_UNKNOWNGROUP;

                switch (nCmdId) {
                    case CmdIdCopy:
                        if (PendingChangesCopy != null)
                            PendingChangesCopy(this, EventArgs.Empty);
                        break;
                    case CmdIdNextLocation:
                        if (PendingChangesGoToNextExec != null)
                            PendingChangesGoToNextExec();
                        break;
                    case CmdIdPreviousLocation:
                        if (PendingChangesGoToPreviousExec != null)
                            PendingChangesGoToPreviousExec();
                        break;
                    default:
                        return NativeMethods.OLECMDERR_E_NOTSUPPORTED;
                }
			} catch (Exception ex) {
				Log.ReportException(ex);
			}


            return NativeMethods.S_OK;
        }

        #endregion

        #endregion

        #region Private functions

        private void UpdateFrameTitle() {
            if (this.windowFrame != null) {
                int result = this.windowFrame.SetProperty((int)__VSFPROPID.VSFPROPID_Caption, FrameTitle);
                NativeMethods.ThrowOnFailure(result);
            }
        }

        /// <summary>
        /// Takes the font and tree view colors from the host and passes the host to the list, so
        /// its own color scheme matches.
        /// </summary>
        private void UpdateUISettings() {
            Font = uiHost.GetUIFont();

            BackColor = uiHost.GetTreeViewBackground();
            ForeColor = uiHost.GetTreeViewText();
            listView.UpdateColorScheme(uiHost);
        }

        /// <summary>
        /// Stop then Start restarts the 100 ms interval; for changes at 0, 40 and 90 ms, the tick
        /// comes once, around 190 ms.
        /// </summary>
        private void PostponeCommandStateUpdate() {
            commandStateUpdateTimer.Stop();
            commandStateUpdateTimer.Start();
        }

        private void OnUISettingsChanged(object sender, EventArgs e) {
            UpdateUISettings();
        }

        /// <summary>
        /// Stopping first makes the timer one-shot; passing 1 to UpdateCommandUI asks the shell to
        /// refresh command state immediately.
        /// </summary>
        private void OnCommandStateUpdateTimerTick(object sender, EventArgs eventArgs) {
            commandStateUpdateTimer.Stop();
            this.vsUIShell.UpdateCommandUI(1);
        }

        /// <summary>
        /// POINTS holds 16-bit values, so the coordinates are cast to short and values outside that
        /// range wrap around.
        /// </summary>
        private void OnListViewShowContextMenu(int x, int y) {
            Guid menuGroup = Guids.CommandSet;
            POINTS[] locationPoint = new POINTS[1];
            locationPoint[0].x = (short)x;
            locationPoint[0].y = (short)y;
            this.vsUIShell.ShowContextMenu(
                0,
                ref menuGroup,
                Commands.PendingChangesMenu,
                locationPoint,
                null);
        }

        private void OnListViewSelectedIndexChanged(object sender, EventArgs e) {
            if (!suppressCommandStateUpdate) {
                PostponeCommandStateUpdate();
            }
        }

        /// <summary>
        /// Ctrl decides between the two actions for Enter. The event is not marked handled, so the
        /// list still sees the key.
        /// </summary>
        private void OnListViewKeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Return && !e.Control) {
                if (this.PrimaryAction != null) {
                    this.PrimaryAction();
                    return;
                }
            }

            if (e.KeyCode == Keys.Return && e.Control) {
                if (this.SecondaryAction != null) {
                    this.SecondaryAction();
                    return;
                }
            }
        }

        /// <summary>
        /// Reads the Alt key state at the moment of the double-click, because the event arguments
        /// carry no modifier keys.
        /// </summary>
        private void OnListViewDoubleClick(object sender, EventArgs e) {
            bool isAltDown = (Control.ModifierKeys & Keys.Alt) != 0;
            if (!isAltDown) {
                if (this.PrimaryAction != null) {
                    this.PrimaryAction();
                    return;
                }
            } else {
                if (this.SecondaryAction != null) {
                    this.SecondaryAction();
                    return;
                }
            }
        }

        #endregion
    }
}

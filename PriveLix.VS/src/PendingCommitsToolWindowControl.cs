/*
 * Hosts a Windows Forms list of changed file paths as a Visual Studio tool window pane. The shell
 * creates the frame through CreateFromPersistanceSlot, then calls CreatePaneWindow to parent this
 * control and restore the saved column width, and later ClosePane to store that width and dispose.
 * Callers fill the list with SetFiles, read the chosen paths with GetSelection, and subscribe to
 * OnPrimaryAction and OnSecondaryAction. The caption text lives in frameTitle and is pushed to the
 * frame whenever the title or the frame changes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.VSIP;
using System.Runtime.InteropServices;
using PriveLix.Core;
using PriveLix.VS.Interface;
using PriveLix.UI;

namespace PriveLix.VS
{
    [Guid("485DC106-9690-4164-B6C0-55EF3BB91F0C")]
    public class PendingCommitsToolWindowControl
        : UserControl, IVsWindowPane, IPendingChangesWindow
    {
        #region Events

        /// <summary>
        /// Carries no arguments, so the affected files are only available by calling GetSelection.
        /// </summary>
        public event MethodInvoker OnPrimaryAction;
        public event MethodInvoker OnSecondaryAction;
        #endregion

        #region Persistance Guid

        /// <summary>
        /// Holds the same GUID as the class attribute, and Activate looks the window up by it.
        /// </summary>
        public static Guid PersistanceGuid = new Guid("485DC106-9690-4164-B6C0-55EF3BB91F0C");

        #endregion

        #region Controls

        private PriveLix.UI.XListView listView;
        private Container components = null;
        private ColumnHeader File;

        #endregion

        /// <summary>
        /// Null until CreateFromPersistanceSlot or the Frame setter assigns it; UpdateFrameTitle
        /// does nothing while it is null.
        /// </summary>
        private IVsWindowFrame windowFrame;
        private readonly IVsUIShell vsUIShell;

        private string frameTitle;        

        public PendingCommitsToolWindowControl(IVsUIShell vsUIShell)
        {
            this.vsUIShell = vsUIShell;
            InitializeComponent();

            // Sets frameTitle to the plain caption; no frame exists yet, so nothing is sent to the
            // shell.
            this.SetWCRootURL(string.Empty);
        }
        
        /// <summary>
        /// A pair of -1 values is treated as having no pointer position: the menu is then anchored
        /// to the first selected item, and nothing is shown if no item is selected.
        /// </summary>
        private void OnContextMenu(int x, int y)
        {          
            POINTS[] points = new POINTS[1];
            points[0].x = (short)x;
            points[0].y = (short)y;

            if (points[0].x == -1 && points[0].y == -1)
            {
                if (listView.SelectedIndices.Count == 0)
                    return;

                int index = listView.SelectedIndices[0];

                Rectangle r = listView.GetItemRect(index);
                r = listView.RectangleToScreen(r);
                // Example: an item whose screen rectangle starts at (200, 300) with height 16
                // gives the point (210, 308), 10 pixels in and halfway down the row.
                points[0].x=(short)(r.X + 10);
                points[0].y=(short)(r.Y + r.Height/2);
            }

            Guid cmdSet = Guids.CommandSet;
            // Asks the shell to refresh command status before the menu is shown.
            this.vsUIShell.UpdateCommandUI(0);
            this.vsUIShell.ShowContextMenu(0, ref cmdSet, PriveLix.VS.UI.Commands.PendingCommitsMenu, points, null);
        }

        /// <summary>
        /// An empty string gives the plain caption; any other value, such as C:\wc, gives "Pending
        /// Changes - C:\wc". A null argument does not equal string.Empty and yields the caption
        /// with an empty suffix.
        /// </summary>
        public void SetWCRootURL(string title)
        {
            if (title == string.Empty)
                this.frameTitle = "Pending Changes";
            else
                this.frameTitle = string.Format("Pending Changes - {0}", title);

            this.UpdateFrameTitle();
        }

        public void SetFiles(string[] files)
        {
            // Replaces the whole list; with ascending sorting the items appear alphabetically
            // whatever the array order. A null array throws after the clear has already run.
            this.listView.Items.Clear();

            foreach (string file in files)
            {
                this.listView.Items.Add(file);
            }
        }

        public string[] GetSelection()
        {
            // Paths come back in display order, which is sorted; an empty selection gives an empty
            // array.
            ArrayList files = new ArrayList(this.listView.SelectedItems.Count);

            foreach (ListViewItem item in this.listView.SelectedItems)
            {
                files.Add(item.Text);
            }

            return (string[])files.ToArray(typeof(string));
        }

        public void Activate()
        {
            IVsWindowFrame windowFrame;

            // Failing HRESULTs from the lookup and from Show are turned into exceptions.
            int res = this.vsUIShell.FindToolWindow(0x00080000, ref PendingCommitsToolWindowControl.PersistanceGuid, out windowFrame);
            NativeMethods.ThrowOnFailure(res);

            res = windowFrame.Show();
            NativeMethods.ThrowOnFailure(res);
        }

        #region Persistance

        /// <summary>
        /// Asks the shell to create the frame with this control as its pane, then sets the tab
        /// icon. The first failing HRESULT is returned unchanged and later steps are skipped;
        /// otherwise 0. The frame is stored in the field directly, bypassing the Frame setter, so
        /// the caption stays the literal passed here until SetWCRootURL or Frame runs again.
        /// </summary>
        public int CreateFromPersistanceSlot(Guid guidPersistanceSlot)
        {
            Guid pGuidOwner = Guid.Empty;
            Guid pGuidCommand = Guid.Empty;
            int[] x = new int[1];

            int hr = this.vsUIShell.CreateToolWindow(0x00580000u, 0, this, ref pGuidOwner,
                ref guidPersistanceSlot, ref pGuidCommand, null, "Pending Changes", x, out this.windowFrame);
            if (NativeMethods.Failed(hr))
                return hr;

            hr = SetWindowFrameIcon(this.windowFrame, global::PriveLix.VS.UI.Resources.Bitmap_PendingChanges, 0);
            if (NativeMethods.Failed(hr))
                return hr;

            return 0;
        }

        /// <summary>
        /// Sets the bitmap strip resource and then the index within it; a bitmapId of 0 picks the
        /// first image.
        /// </summary>
        private static int SetWindowFrameIcon(Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame windowFrame, int bitmapResource, int bitmapId)
        {
            int hr = windowFrame.SetProperty((int)__VSFPROPID.VSFPROPID_BitmapResource, bitmapResource);
            if (NativeMethods.Failed(hr))
                return hr;

            hr = windowFrame.SetProperty((int)__VSFPROPID.VSFPROPID_BitmapIndex, bitmapId);
            if (NativeMethods.Failed(hr))
                return hr;

            return 0;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        public IVsWindowFrame Frame
        {
            get { return this.windowFrame; }
            // Assigning a frame immediately pushes the current frameTitle to it.
            set
            {
                this.windowFrame = value;
                this.UpdateFrameTitle();
            }
        }

        #region Designer generated code
        private void InitializeComponent()
        {
            this.listView = new PriveLix.UI.XListView();
            this.File = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();

            //
            // listView
            //
            this.listView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                       this.File});
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.HideSelection = false;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(416, 176);
            this.listView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listView.TabIndex = 0;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ListView_KeyDown);
            this.listView.DoubleClick += new System.EventHandler(this.ListView_DoubleClick);

            this.listView.ShowContextMenu += new PriveLix.UI.XListView.ShowContextMenuDelegate(this.OnContextMenu);

            //
            // File
            //
            this.File.Text = "File";
            this.File.Width = 500;

            //
            // PendingCommitsControl
            //
            this.Controls.Add(this.listView);
            this.Name = "PendingCommitsToolWindowControl";
            this.Size = new System.Drawing.Size(416, 176);
            this.ResumeLayout(false);
        }        
        #endregion

        #region IVsWindowPane Members

        /// <summary>
        /// The service provider is ignored; the control uses only the IVsUIShell passed to its
        /// constructor.
        /// </summary>
        int IVsWindowPane.SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider)
        {
            return 0;
        }

        int IVsWindowPane.TranslateAccelerator(MSG[] lpmsg)
        {
            // Returns 1 for every message, reporting it as not translated here.
            return 1;
        }

        int IVsWindowPane.SaveViewState(IStream pStream)
        {
            return 0;
        }

        int IVsWindowPane.LoadViewState(IStream pStream)
        {
            return 0;
        }

        int IVsWindowPane.GetDefaultSize(SIZE[] size)
        {
            // Fills only the first entry and leaves an empty array untouched.
            if (size.Length >= 1)
            {
                size[0].cx = 150;
                size[0].cy = 150;
            }
            return 0;
        }

        int IVsWindowPane.CreatePaneWindow(IntPtr hwndParent, int x, int y, int cx, int cy, out IntPtr hwnd)
        {
            // Reparents the control's native window under the frame and sizes it to cx by cy;
            // reading Handle creates the window if it does not exist yet.
            NativeMethods.SetParent(this.Handle, hwndParent);
            hwnd = this.Handle;
            this.Size = new Size(cx, cy);

            OptionsAccessor accessor = new global::PriveLix.Core.OptionsAccessor();
            // Restores the width saved by ClosePane, replacing the 500 set at design time.
            listView.Columns[0].Width = accessor.GetPendingChangesColumnWidth();

            return 0;
        }

        int IVsWindowPane.ClosePane()
        {
            OptionsAccessor accessor = new global::PriveLix.Core.OptionsAccessor();
            // Saves the width before Dispose, while the column still exists.
            accessor.SetPendingChangesColumnWidth(listView.Columns[0].Width);

            this.Dispose(true);
            return 0;
        }
        #endregion

        private void UpdateFrameTitle()
        {
            if (this.windowFrame != null)
            {
                // A failing caption update throws, and this also surfaces through SetWCRootURL and
                // the Frame setter.
                int hr = this.windowFrame.SetProperty((int)__VSFPROPID.VSFPROPID_Caption, this.frameTitle);
                NativeMethods.ThrowOnFailure(hr);
            }
        }

        #region Handlers        

        private void ListView_DoubleClick(object sender, System.EventArgs e)
        {
            // Alt held at the moment of the double-click picks the secondary action; either event
            // may have no subscribers.
            if ((Control.ModifierKeys & Keys.Alt) == 0)
            {
                if (this.OnPrimaryAction != null)
                    this.OnPrimaryAction();
            }
            else
            {
                if (this.OnSecondaryAction != null)
                    this.OnSecondaryAction();
            }
        }

        private void ListView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // On Enter, Ctrl chooses between the primary and secondary actions; Ctrl+A selects
            // every item and fires neither action.
            if (e.KeyCode == Keys.Return && !e.Control)
            {
                if (this.OnPrimaryAction != null)
                    this.OnPrimaryAction();                
            }
            else if (e.KeyCode == Keys.Return && e.Control)
            {
                if (this.OnSecondaryAction != null)
                    this.OnSecondaryAction();
            }
            else if (e.KeyCode == Keys.A && e.Control) // Select all
            {
                foreach (ListViewItem item in listView.Items)
                {
                    item.Selected = true;
                }
            }
        }
        #endregion
    }
}

/*
 * Hosts a sorted, single-column list of file names inside an IDE tool window pane, with the host
 * driving its life through the window-pane calls. The host must call SetSite before a context menu
 * can be shown, because that is where the service provider used to reach the shell comes from.
 * Callers fill the list with SetFiles and read the chosen names back with GetSelection.
 * Double-click or Enter raises OnPrimaryAction, and the same gestures with Ctrl held raise
 * OnSecondaryAction; neither event carries data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.VSIP;
using Microsoft.VisualStudio.OLE.Interop;

using SD = System.Diagnostics;

namespace PriveLix.VS {
    [GuidAttribute("485DC106-9690-4164-B6C0-55EF3BB91F0C")]
    public class PendingCommitsTool : UserControl, IVsWindowPane {
        public event MethodInvoker OnPrimaryAction;
        public event MethodInvoker OnSecondaryAction;
        private CustomListView listView1;
        private IVsWindowFrame windowFrame;
        /// <summary>
        /// Wraps the site handed over in SetSite and stays null until then.
        /// </summary>
        private ServiceProvider vsServiceProvider;
        private ColumnHeader File;

        /// Required designer variable.
        private Container components = null;
        public PendingCommitsTool() {
            InitializeComponent();
            listView1.OnContextMenu += new ContextMenuDelegate(listView1_OnContextMenu);
            listView1.KeyDown += new KeyEventHandler(listView1_KeyDown);
        }

        /// <summary>
        /// A position of (-1,-1) is taken to mean no pointer position, so the menu is anchored at
        /// the first selected item; with nothing selected, no menu appears.
        /// </summary>
        private void listView1_OnContextMenu(int x, int y) {
            IVsUIShell shell = (IVsUIShell)vsServiceProvider.GetService(typeof(IVsUIShell));
            Guid cmdSet = Guids.CommandSet;

            POINTS[] points = new POINTS[1];
            if ((x == -1) && (y == -1)) {
                if (this.listView1.SelectedIndices.Count == 0) {
                    return;
                }
                int index = this.listView1.SelectedIndices[0];
                Rectangle itemRect = this.listView1.GetItemRect(index);
                itemRect = this.listView1.RectangleToScreen(itemRect);
                // The anchor sits 10 pixels into the item and halfway down it: an item at screen
                // (200,300) with height 16 gives (210,308).
                points[0].x = (short)(itemRect.X + 10);
                points[0].y = (short)((itemRect.Y + (itemRect.Height/2)));
            }
            else {
                points[0].x = (short)x;
                points[0].y = (short)y;
            }

            // The shell refreshes command state before the menu opens, so the entries reflect the
            // current selection; 1906 is the menu id within the package's command set.
            shell.UpdateCommandUI(0);
            shell.ShowContextMenu(0, ref cmdSet, 1906, points, null);
        }

        /// <summary>
        /// The list is cleared first, so each call replaces the contents, and an empty array leaves
        /// the list empty. Ascending sorting means items are shown alphabetically, not in array
        /// order.
        /// </summary>
        public void SetFiles(string[] files) {
            this.listView1.Items.Clear();
            foreach (string file in files) {
                this.listView1.Items.Add(file);
            }
        }

        /// <summary>
        /// Returns the text of every selected item, or an empty array when nothing is selected.
        /// </summary>
        public string[] GetSelection() {
            ArrayList fileNames = new ArrayList(listView1.SelectedItems.Count);
            foreach (ListViewItem item in listView1.SelectedItems) {
                fileNames.Add(item.Text);
            }
            return (string[])fileNames.ToArray(typeof(string));
        }

        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if ( components != null ) {
                    components.Dispose();
                }
            }
            
            base.Dispose( disposing );
        }

        #region IVsWindowFrame
        public IVsWindowFrame Frame {
            get {
                return windowFrame;
            }
            set {
                windowFrame = value;
            }
        }
        #endregion
        #region Component Designer generated code
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent() {
            this.listView1 = new CustomListView();
            this.File = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.File});
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(416, 176);
            this.listView1.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listView1.TabIndex = 0;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
            // 
            // File
            // 
            this.File.Text = "File";
            this.File.Width = 500;
            // 
            // PendingCommitsTool
            // 
            this.Controls.Add(this.listView1);
            this.Name = "PendingCommitsTool";
            this.Size = new System.Drawing.Size(416, 176);
            this.ResumeLayout(false);

        }
        #endregion

        #region IVsWindowPane Members

        int IVsWindowPane.SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider) {
            this.vsServiceProvider = new ServiceProvider(serviceProvider);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// S_FALSE reports that the pane did not translate the message.
        /// </summary>
        int IVsWindowPane.TranslateAccelerator(MSG[] lpmsg) {
            return VSConstants.S_FALSE;
        }

        /// <summary>
        /// No view state is kept, so save and load both succeed without touching the stream.
        /// </summary>
        int IVsWindowPane.SaveViewState(IStream pStream) {
            return VSConstants.S_OK;
        }

        int IVsWindowPane.LoadViewState(IStream pStream) {
            return VSConstants.S_OK;
        }

        int IVsWindowPane.GetDefaultSize(SIZE[] size) {
            // The guard keeps an empty array from being indexed.
            if (size.Length >= 1) {
                size[0].cx = 150;
                size[0].cy = 150;
            }
            return VSConstants.S_OK;
        }

        int IVsWindowPane.CreatePaneWindow(IntPtr hwndParent, int x, int y, int cx, int cy, out IntPtr hwnd) {
            // Reparents this control's native window under the host's window and returns the same
            // handle. The origin x, y is not used.
            Microsoft.VisualStudio.VSIP.NativeMethods.SetParent(this.Handle, hwndParent);
            hwnd = this.Handle;
            this.Size = new Size(cx, cy);
            return VSConstants.S_OK;
        }

        int IVsWindowPane.ClosePane() {
            // Disposes the control itself, so the pane cannot be reused after closing.
            this.Dispose(true);
            return VSConstants.S_OK;
        }

        #endregion

        private void listView1_DoubleClick(object sender, EventArgs e) {
            // The modifier state is read when the double-click is handled, not when the click
            // happened.
            if ((Control.ModifierKeys & Keys.Control) == 0) {
                if (this.OnPrimaryAction != null) {
                    this.OnPrimaryAction();
                }
            }
            else {
                if (this.OnSecondaryAction != null) {
                    this.OnSecondaryAction();
                }
            }

        }

        private void listView1_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Enter && !e.Control) {
                if (this.OnPrimaryAction != null) {
                    this.OnPrimaryAction();
                }
            }
            else if (e.KeyCode == Keys.Enter && e.Control) {
                if (this.OnSecondaryAction != null) {
                    this.OnSecondaryAction();
                }
            }
            else if (e.KeyCode == Keys.A && e.Control) {
                // Ctrl+A selects every item one by one; other keys fall through untouched.
                foreach (ListViewItem item in this.listView1.Items) {
                    item.Selected = true;
                }
            }

        }
    }
}

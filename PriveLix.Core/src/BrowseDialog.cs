/*
 * A modal folder-browser window built on a TreeViewEx. The caller adds top-level nodes with
 * AddRoot and grows the tree through the IBrowseDialogNode wrappers it gets back, each pairing a
 * TreeNode with the tree that owns it. Loaded fires once the form is shown, and BeforeExpand hands
 * the caller a wrapper for any node about to open, so children can be added then. ShowModalDialog
 * is true only when the dialog ends with OK, and SelectedNode then reads the choice.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using PriveLix.UI;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class BrowseDialog : Form, IBrowseDialog
    {
        private IContainer components;
        private Button btnOK;
        private Button btnCancel;
        private TreeViewEx ctlTreeView;
        private ImageList imageList;
        private MethodInvoker loaded;
        private BeforeExpandDelegate beforeExpand;

        public BrowseDialog()
        {
            InitializeComponent();

            // The single folder image goes in at index 0, the ImageIndex and SelectedImageIndex
            // every node uses; Create later overwrites this same slot.
            imageList.Images.Add(ShellUtils.GetFileIcon("folder", Utils.Win32.FileAttributes.Directory));

            // Rows must fit the icon plus a border on both sides: with a 16-pixel image and a
            // 1-pixel border, 16 + 1 * 2 = 18, so an item height of 16 is raised to 18 while a
            // taller one stays.
            Int32 minimalHeight = imageList.ImageSize.Height + SystemInformation.BorderSize.Height * 2;
            if (ctlTreeView.ItemHeight < minimalHeight)
                ctlTreeView.ItemHeight = minimalHeight;
        }

        /// <summary>
        /// The dialog as the newer host makes it: its window made in a system-aware DPI scope (Windows scales a
        /// WinForms window in a per-monitor-aware VS), its folder image from the host's image service.
        /// </summary>
        public static BrowseDialog Create(IDpiHelper dpiHelper, IImageService imageService)
        {
            BrowseDialog dialog = new BrowseDialog();
            try
            {
                using (dpiHelper.EnterDpiScope(DpiAwarenessMode.System))
                {
                    // Reading Handle is what creates the window, so it happens inside the scope;
                    // the local is not used afterwards.
                    IntPtr handle = dialog.Handle;
                }
                // Runs after the handle exists, so DeviceDpi belongs to the created window when
                // the 16x16 folder image is requested against the tree's background colour.
                using (ImageList folderImages = imageService.GetImageList(ImageListId.Folder, 16, 16, dialog.DeviceDpi, dialog.ctlTreeView.BackColor))
                {
                    dialog.imageList.Images[0] = folderImages.Images[0];
                }
                return dialog;
            }
            catch
            {
                // A failure after construction disposes the half-set-up form before rethrowing, so
                // the caller never receives it.
                dialog.Dispose();
                throw;
            }
        }

        protected override void Dispose(Boolean disposing)
        {
            // The image list was created with components as its container, so it is disposed
            // together with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.ctlTreeView = new TreeViewEx();
            this.imageList = new ImageList(this.components);
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(157, 356);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(238, 356);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // ctlTreeView
            // 
            this.ctlTreeView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ctlTreeView.ImageIndex = 0;
            this.ctlTreeView.ImageList = this.imageList;
            this.ctlTreeView.Location = new Point(11, 11);
            this.ctlTreeView.Name = "ctlTreeView";
            this.ctlTreeView.NoHorizontalScroll = true;
            this.ctlTreeView.SelectedImageIndex = 0;
            this.ctlTreeView.ShowLines = false;
            this.ctlTreeView.Size = new Size(302, 331);
            this.ctlTreeView.TabIndex = 0;
            this.ctlTreeView.UseExplorerTheme = true;
            this.ctlTreeView.BeforeExpand += new TreeViewCancelEventHandler(this.ctlTreeView_BeforeExpand);
            // 
            // imageList
            // 
            this.imageList.ColorDepth = ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new Size(16, 16);
            this.imageList.TransparentColor = Color.Transparent;
            // 
            // BrowseDialog
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(324, 390);
            this.Controls.Add(this.ctlTreeView);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(300, 300);
            this.Name = "BrowseDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Browse Repository";
            this.ResumeLayout(false);
        }

        public Boolean ShowModalDialog(IWin32Window owner)
        {
            return ShowDialog(owner) == DialogResult.OK;
        }

        public void ShowErrorMessageBox(String message)
        {
            MessageBox.Show(this, message, "PriveLix", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public IWin32Window Window
        {
            // Null until the window exists, so nothing is parented to a form without a handle.
            get { return this.IsHandleCreated ? this : null; }
        }

        public IBrowseDialogNode AddRoot(String text)
        {
            TreeNode node = ctlTreeView.Nodes.Add(text);
            return new BrowseDialogNode(node, ctlTreeView);
        }

        public void CancelDialog()
        {
            // Setting DialogResult on a modal form closes it, and ShowModalDialog then returns
            // false.
            DialogResult = DialogResult.Cancel;
        }

        #region BrowseDialogNode class

        /// <summary>
        /// Keeps the tree as well as the node because SetPlusIcon and Select act on the TreeViewEx;
        /// wrappers are created anew on each call, so two may wrap one node, while Tag is shared
        /// because it lives on the TreeNode.
        /// </summary>
        private class BrowseDialogNode : IBrowseDialogNode
        {
            private readonly TreeNode inner = null;
            private readonly TreeViewEx treeView = null;

            public Object Tag
            {
                get { return inner.Tag; }
                set { inner.Tag = value; }
            }

            public BrowseDialogNode(TreeNode inner, TreeViewEx treeView)
            {
                this.inner = inner;
                this.treeView = treeView;
            }

            public IBrowseDialogNode AddChild(String text)
            {
                TreeNode node = inner.Nodes.Add(text);
                return new BrowseDialogNode(node, treeView);
            }

            public void SetPlusIcon(Boolean visible)
            {
                treeView.SetPlusIcon(inner, visible);
            }

            public void Expand()
            {
                inner.Expand();
            }

            public void Select()
            {
                treeView.SelectedNode = inner;
            }
        }

        #endregion

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Raised after base.OnShown, once the form is first on screen rather than when it
            // loads.
            if (this.loaded != null)
                this.loaded();
        }

        public event MethodInvoker Loaded
        {
            add
            {
                // Lock-free add: combine with a snapshot and store only if the field still holds
                // it; if another thread changed it meanwhile, CompareExchange returns the newer
                // value and the loop retries with that. Remove and the BeforeExpand accessors use
                // the same loop.
                MethodInvoker handler = this.loaded;
                MethodInvoker knownHandler;
                do
                {
                    knownHandler = handler;
                    MethodInvoker newHandler = (MethodInvoker)Delegate.Combine(knownHandler, value);
                    handler = Interlocked.CompareExchange(ref this.loaded, newHandler, knownHandler);
                } while (handler != knownHandler);
            }
            remove
            {
                MethodInvoker handler = this.loaded;
                MethodInvoker knownHandler;
                do
                {
                    knownHandler = handler;
                    MethodInvoker newHandler = (MethodInvoker)Delegate.Remove(knownHandler, value);
                    handler = Interlocked.CompareExchange(ref this.loaded, newHandler, knownHandler);
                } while (handler != knownHandler);
            }
        }

        public event BeforeExpandDelegate BeforeExpand
        {
            add
            {
                BeforeExpandDelegate handler = this.beforeExpand;
                BeforeExpandDelegate knownHandler;
                do
                {
                    knownHandler = handler;
                    BeforeExpandDelegate newHandler = (BeforeExpandDelegate)Delegate.Combine(knownHandler, value);
                    handler = Interlocked.CompareExchange(ref this.beforeExpand, newHandler, knownHandler);
                } while (handler != knownHandler);
            }
            remove
            {
                BeforeExpandDelegate handler = this.beforeExpand;
                BeforeExpandDelegate knownHandler;
                do
                {
                    knownHandler = handler;
                    BeforeExpandDelegate newHandler = (BeforeExpandDelegate)Delegate.Remove(knownHandler, value);
                    handler = Interlocked.CompareExchange(ref this.beforeExpand, newHandler, knownHandler);
                } while (handler != knownHandler);
            }
        }

        private void ctlTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Handlers get a new wrapper for the expanding node but no access to e.Cancel, so the
            // expansion always goes ahead.
            if (this.beforeExpand != null)
                this.beforeExpand(new BrowseDialogNode(e.Node, ctlTreeView));
        }

        public IBrowseDialogNode SelectedNode
        {
            // Creates a new wrapper on each read, around whatever node the tree currently has
            // selected.
            get { return new BrowseDialogNode(ctlTreeView.SelectedNode, ctlTreeView); }
        }
    }
}

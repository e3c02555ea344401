/*
 * Provides an empty options page that other option pages derive from, plus the container cleanup
 * they inherit. Initialize and Store are the registry load and save hooks, and both do nothing
 * here. Each derived class can override them, but PendingChangesOptionsPage does not.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

using PriveLix.Utils;

namespace PriveLix.UI
{
    /// <summary>
    /// Returns false when the page's values are not valid, which keeps the options dialog open.
    /// </summary>
    public delegate bool SaveChangesEventHandler(BaseOptionsPage sender);

    public class BaseOptionsPage : UserControl, IOptionsPage
    {
        private const int PSN_APPLY = -202;
        private const int PSNRET_NOERROR = 0;
        private const int PSNRET_INVALID_NOCHANGEPAGE = 2;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public BaseOptionsPage()
        {
        }

        public event SaveChangesEventHandler SaveChanges;

        public void ShowErrorMessageBox(string message)
        {
            MessageBox.Show(this, message, "PriveLix", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Visual Studio hosts the page as a property sheet page and sends it PSN_APPLY through
        /// WM_NOTIFY when the user clicks OK in Tools > Options.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == Win32.WM_NOTIFY)
            {
                Win32.NMHDR header = (Win32.NMHDR) Marshal.PtrToStructure(m.LParam, typeof (Win32.NMHDR));
                if (header.code == PSN_APPLY)
                {
                    m.Result = new IntPtr(OnSaveChanges() ? PSNRET_NOERROR : PSNRET_INVALID_NOCHANGEPAGE);
                    return;
                }
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Every handler is asked in turn, and the first that refuses stops the save.
        /// </summary>
        protected virtual bool OnSaveChanges()
        {
            if (SaveChanges != null)
            {
                foreach (SaveChangesEventHandler handler in SaveChanges.GetInvocationList())
                {
                    if (!handler(this))
                        return false;
                }
            }
            return true;
        }
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region IOptionsPage Members

        /// <summary>
        /// This does nothing unless overridden, so a page that skips the override reads no settings
        /// from the key.
        /// </summary>
        public virtual void Initialize(RegistryKey registryKey)
        {
        }

        public virtual void Store(RegistryKey registryKey)
        {
        }
        #endregion
    }
}

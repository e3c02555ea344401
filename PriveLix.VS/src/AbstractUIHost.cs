/*
 * Supplies the UI look for the package's windows. Subclasses return the tree-view colours, while
 * this base class reads the dialog font from the host locale and turns shell broadcast messages
 * into a SettingsChanged event. ConnectEvents must run before colour-change notices can arrive,
 * and DisconnectEvents ends the subscription. A flag makes repeated calls to either one do nothing
 * extra. Listeners to SettingsChanged can then call the colour getters again to get current
 * values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.VSIP;
using PriveLix.VS.Interface;
using PriveLix.Utils;

namespace PriveLix.VS
{
    public abstract class AbstractUIHost : IUIHost, IVsBroadcastMessageEvents
    {
        protected readonly IVsShell shell;
        protected readonly IUIHostLocale hostLocale;

        /// <summary>
        /// Cookie returned by AdviseBroadcastMessages; UnadviseBroadcastMessages needs it to end
        /// that same subscription.
        /// </summary>
        private uint broadcastMessagesCookie;
        /// <summary>
        /// True between a successful advise and the matching unadvise, so a second ConnectEvents
        /// does not subscribe twice and DisconnectEvents does nothing when not connected.
        /// </summary>
        private bool connectedToEvents;

        protected AbstractUIHost(IVsShell shell, IUIHostLocale hostLocale)
        {
            this.shell = shell;
            this.hostLocale = hostLocale;
            this.connectedToEvents = false;
        }

        public event EventHandler SettingsChanged;

        #region Colors descendats

        public abstract Color GetTreeViewBackground();

        public abstract Color GetTreeViewText();

        public abstract Color GetTreeViewActiveSelectionBackground();

        public abstract Color GetTreeViewActiveSelectionText();

        public abstract Color GetTreeViewInactiveSelectionBackground();

        public abstract Color GetTreeViewInactiveSelectionText();

        public abstract Color GetTreeViewFocusBorder();

        public abstract Color GetGrayText();

        #endregion

        public void ConnectEvents()
        {
            if (!this.connectedToEvents)
            {
                this.shell.AdviseBroadcastMessages(this, out this.broadcastMessagesCookie);
                this.connectedToEvents = true;
            }
        }
        
        public void DisconnectEvents()
        {
            if (this.connectedToEvents)
            { 
                this.shell.UnadviseBroadcastMessages(this.broadcastMessagesCookie);
                this.connectedToEvents = false;
            }
        }

        public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
        {
            // Only system colour changes raise SettingsChanged; other broadcasts, and a colour
            // change with no subscribers, fall through to S_OK.
            if (msg == NativeMethods.WM_SYSCOLORCHANGE && this.SettingsChanged != null)
            {
                // A throwing handler is logged instead of letting the exception reach the shell's
                // broadcast call.
                try
                {
                    this.SettingsChanged(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    Log.ReportException(e);
                }
            }

            return VSConstants.S_OK;
        }

        #region UI wrappers

        public virtual Font GetUIFont()
        {
            try
            {
                UIDLGLOGFONT[] logFonts = new UIDLGLOGFONT[1];
                int result = this.hostLocale.GetDialogFont(logFonts);
                // A failed HRESULT throws here and lands in the catch, which falls back to the
                // WinForms default font.
                NativeMethods.ThrowOnFailure(result);

                if (logFonts.Length != 1)
                {
                    throw new Exception("Unexpected data returned from GetDialogFont() function.");
                }
                return Font.FromLogFont(logFonts[0]);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
                return Control.DefaultFont;
            }
        }

        #endregion
    }
}

/*
 * Forwards window-frame show notifications to the program's frame-event interface. A closed
 * notification calls OnClose, and every other show state calls OnVisibilityChanged. Move, size and
 * dockable changes are acknowledged and ignored. Exceptions are logged, and the method returns
 * S_OK regardless, so handler failures never return an error code to the shell.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    internal class VsWindowFrameNotifyAdapter : IVsWindowFrameNotify
    {
        private readonly IWindowFrameEvents events;

        public VsWindowFrameNotifyAdapter(IWindowFrameEvents events)
        {
            this.events = events;
        }

        int IVsWindowFrameNotify.OnShow(int fShow)
        {
            try
            {
                if (fShow == (int)__FRAMESHOW.FRAMESHOW_WinClosed)
                {
                    events.OnClose();
                }
                else
                {
                    events.OnVisibilityChanged();
                }
            }
            catch (System.Exception e)
            {
                Log.ReportException(e);
            }

            return VSConstants.S_OK;
        }

        int IVsWindowFrameNotify.OnMove()
        {
            return VSConstants.S_OK;
        }

        int IVsWindowFrameNotify.OnSize()
        {
            return VSConstants.S_OK;
        }

        int IVsWindowFrameNotify.OnDockableChange(int fDockable)
        {
            return VSConstants.S_OK;
        }
    }
}

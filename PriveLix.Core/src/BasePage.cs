/*
 * UserControl base for pages that swallows all mouse messages and, on an undirected select with no
 * active child, selects a child control instead.
 */
using System;
using System.Windows.Forms;

namespace PriveLix.Core
{
    public class BasePage : UserControl
    {
        protected override void WndProc(ref Message m)
        {
            const int WM_MOUSEFIRST = 0x0200;
            const int WM_MOUSELAST = 0x0209;

            // Mouse messages get a zero result here and never reach the base handler, so the page
            // itself raises no mouse events.
            if (m.Msg >= WM_MOUSEFIRST && m.Msg <= WM_MOUSELAST)
            {
                m.Result = IntPtr.Zero;
                return;
            }

            base.WndProc(ref m);
        }

        protected override void Select(bool directed, bool forward)
        {
            base.Select(directed, forward);

            // A directed forward select then moves focus to a child in tab order.
            if (!directed && (ActiveControl == null))
                base.Select(true, true);
        }
    }
}

/*
 * Declares a message loop that can be run and stopped, with events for two buttons.
 */
using System.Windows.Forms;

namespace PriveLix.Core
{
    public interface IModalUI
    {
        void RunMessageLoop();
        void StopMessageLoop();

        event MethodInvoker FocusTortoiseClicked;
        event MethodInvoker DismissClicked;
    }
}

/*
 * Writes a reminder to an output window when the current working-copy root needs an upgrade, but
 * only while the protector reports registration. The check runs once at construction and again
 * whenever either change handler is invoked. Each run queries a fresh Client for the root's path
 * state.
 */
using ManagedSVN;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    internal class UpgradeWcReminder
    {
        readonly IWcRootControl wcRootControl;
        readonly IProtector protector;
        readonly PriveLix.VS.Interface.IOutputWindow outputWindow;

        public UpgradeWcReminder(IWcRootControl wcRootControl, IProtector protector, PriveLix.VS.Interface.IOutputWindow outputWindow)
        {
            this.wcRootControl = wcRootControl;
            this.protector = protector;
            this.outputWindow = outputWindow;

            // Checking here lets a reminder appear before any change event arrives.
            this.Check();
        }

        public void OnWcRootChanged(IWcRootControl sender)
        {
            this.Check();
        }

        public void OnRegistrationChanged(IProtector sender)
        {
            this.Check();
        }

        void Check()
        {
            if (!this.protector.IsRegistered())
                return;

            string wcroot = this.wcRootControl.GetWCRootDirectory();
            if (IsUpgradeRequired(wcroot))
                this.ShowMessage(wcroot);
        }

        static bool IsUpgradeRequired(string wcroot)
        {
            // A null root skips the Client query and counts as no upgrade needed.
            if (wcroot == null)
                return false;

            // The Client is disposed after each query, so none is kept between checks.
            using (var client = new Client())
            {
                Client.PathState state = client.GetPathState(wcroot);
                return state == Client.PathState.UpgradeRequired;
            }
        }

        void ShowMessage(string wcroot)
        {
            // Clearing first means repeated checks leave only the latest reminder visible.
            this.outputWindow.Clear();
            this.outputWindow.Write(UpgradeWcMessages.ReminderMessage(wcroot));
            this.outputWindow.Activate(true, ActivateWindow.UserOrOutput);
        }
    }
}

/*
 * Forwards path status notifications to a PendingChangesController only while connected:
 * connecting subscribes its handler to a private event and disconnecting removes it before the
 * controller disconnects. Exceptions from the handler are logged, not rethrown.
 */
using System;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public class PendingChangesWindowSubsystem : ISubsystem
    {
        private readonly PendingChangesController controller;
        public PendingChangesWindowSubsystem(PendingChangesController controller)
        {
            this.controller = controller;
        }

        public void ConnectSubsystem(string wcroot)
        {
            controller.Connect(wcroot);
            PathStatusChanged += controller.OnPathStatusChanged;
        }

        public void DisconnectSubsystem(bool keepSolution)
        {
            PathStatusChanged -= controller.OnPathStatusChanged;
            controller.Disconnect();
        }

        private event PathStatusChangedEventHandler PathStatusChanged;

        public void OnPathStatusChanged(string[] paths, bool fullrefresh)
        {
            try
            {
                // Before connecting or after disconnecting there is no subscriber, so the
                // notification is dropped.
                if (PathStatusChanged != null)
                    PathStatusChanged(paths, fullrefresh);
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }
    }
}

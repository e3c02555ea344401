/*
 * Joins the status manager to Visual Studio: answers the status queries of Solution Explorer (a
 * path, a virtual node with its child paths, the working-copy root) with the rolled-up visual
 * status, and on each status change invalidates the changed icons and sets the status bar icons
 * from the root's status and lock count.
 */
using System;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class StatusAdapter : IStatusAdapter
    {
        private readonly IVisualStudio visualStudio;
        private readonly IVisualStudioStatusIcons visualStudioStatusIcons;
        private readonly StatusManager statusManager;

        public StatusAdapter(IVisualStudio visualStudio, IVisualStudioStatusIcons visualStudioStatusIcons, StatusManager statusManager)
        {
            this.visualStudio = visualStudio;
            this.visualStudioStatusIcons = visualStudioStatusIcons;
            this.statusManager = statusManager;
        }

        public void Connect()
        {
            this.visualStudio.QueryPathStatus += OnQueryPathStatus;
            this.visualStudio.QueryVirtualStatus += OnQueryVirtualStatus;
            this.visualStudio.QueryWCStatus += OnQueryWCStatus;
            this.statusManager.PathStatusChanged += OnPathStatusChanged;
        }

        public void Disconnect()
        {
            this.statusManager.PathStatusChanged -= OnPathStatusChanged;
            this.visualStudio.QueryPathStatus -= OnQueryPathStatus;
            this.visualStudio.QueryVirtualStatus -= OnQueryVirtualStatus;
            this.visualStudio.QueryWCStatus -= OnQueryWCStatus;
        }

        public static PathStatus ToPathStatus(VisualStatus status)
        {
            switch (status)
            {
                case VisualStatus.Green:
                    return PathStatus.Green;
                case VisualStatus.Yellow:
                    return PathStatus.Yellow;
                case VisualStatus.Red:
                    return PathStatus.Red;
                default:
                    return PathStatus.None;
            }
        }

        private PathStatus OnQueryPathStatus(string path)
        {
            return ToPathStatus(this.statusManager.GetStatus(path).IntegralStatus);
        }

        /// <summary>
        /// A virtual node (a project or a solution folder) shows the highest status among its
        /// own path and its child paths.
        /// </summary>
        private PathStatus OnQueryVirtualStatus(string path, string[] childs)
        {
            VisualStatus result = path != null ? this.statusManager.GetStatus(path).IntegralStatus : VisualStatus.Ignored;
            if (childs != null)
            {
                foreach (string child in childs)
                {
                    VisualStatus childStatus = this.statusManager.GetStatus(child).IntegralStatus;
                    result = (VisualStatus)Math.Max((int)result, (int)childStatus);
                }
            }
            return ToPathStatus(result);
        }

        private PathStatus OnQueryWCStatus()
        {
            return ToPathStatus(this.statusManager.GetWCStatus().IntegralStatus);
        }

        private void OnPathStatusChanged(string[] paths, bool fullRefresh)
        {
            try
            {
                if (fullRefresh)
                {
                    this.visualStudio.InvalidateAllStatuses();
                }
                else if (paths.Length > 0)
                {
                    this.visualStudio.InvalidatePathStatus(paths);
                }

                this.visualStudioStatusIcons.SetStatusBarStatusIcon(OnQueryWCStatus());
                this.visualStudioStatusIcons.SetStatusBarLockIcon(Math.Max(0, this.statusManager.GetWCLocksCount()));
            }
            catch (Exception e)
            {
                Log.ReportException(e);
            }
        }
    }
}

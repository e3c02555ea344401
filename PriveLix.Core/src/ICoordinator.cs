/*
 * Declares the working copy state values and a coordinator that exposes the working copy and
 * repository root URLs, a change event, subsystem restart and the output window.
 */
using System.Windows.Forms;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public enum WcPathState
    {
        Versioned = 0,
        Unversioned = 1,
        UpgradeRequired = 2,
        CleanupRequired = 3,
    }

    public interface ICoordinator
    {
        void RestartSubsystems();

        WcPathState WcRootPathState { get; }

        string WCRootURL { get; }
        string ReposRootURL { get; }

        event MethodInvoker WCURLChanged;

        /// <summary>
        /// BeforeModalCommand and AfterModalCommand form a pair that is called around a modal
        /// command.
        /// </summary>
        void BeforeModalCommand();
        void AfterModalCommand();

        IOutputWindow OutputWindow { get; }
    }
}

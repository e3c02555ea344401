/*
 * Keeps the stored working-copy URLs current while connected. ConnectSubsystem subscribes to the
 * coordinator's WCURLChanged event and saves the repository root and working-copy root URLs into
 * the Visual Studio user property bag right away. Each later change refreshes command state and
 * saves the URLs again.
 */
using System.Windows.Forms;
using PriveLix.VS.Interface;
using PriveLix.Utils;
using PriveLix;


namespace PriveLix.Core
{
	public class WCRootComboSubsystem : ISubsystem
	{
		private readonly ICoordinator _coordinator;
		private readonly IVisualStudio _visualStudio;

		public WCRootComboSubsystem(IVisualStudio visualStudio, ICoordinator coordinator)
		{
			_visualStudio = visualStudio;
			_coordinator = coordinator;
		}

		public void ConnectSubsystem(string wcroot)
		{
			_coordinator.WCURLChanged += new MethodInvoker(OnWCURLChanged);
            SaveWcURL();
        }

		public void DisconnectSubsystem(bool keepSolution)
		{
			// A new delegate for the same method on the same instance compares equal, so this
			// removes the handler that ConnectSubsystem added.
			_coordinator.WCURLChanged -= new MethodInvoker(OnWCURLChanged);
		}

        private void SaveWcURL()
        {
            WcURLStorage.Add(_visualStudio.UserPropertyBag, _coordinator.ReposRootURL, _coordinator.WCRootURL);
        }

        private void OnWCURLChanged() 
        {
            _visualStudio.UpdateCommandState();
            SaveWcURL();
        }
    }

    public static class SetWorkingCopyRootPrompts
    {
        public static string WcRootIsNotUnderSVN()
        {
            return "Specified working copy root folder is not under Subversion. Are you sure you want to continue?";
        }

        public static string WcRootIsNotSolutionParent()
        {
            return "Specified working copy root folder is not ancestor of solution folder. Are you sure you want to continue?";
        }
    }
}

/*
 * Opens a target's page in a repository web viewer. Exec uses only the first target and works
 * inside one SvnClient. It reads the target's status and refuses items that are added, deleted or
 * have no URL. It then builds the address from the repository root URL, the item URL and revision,
 * an optional line number from GetLineNumber, and the properties returned by GetPropertyList(path,
 * true), and passes it to the executor. Menu status and text come from VirtualSingleHelper applied
 * to the current targets.
 */
using System.ComponentModel.Design;
using System.Threading;
using PriveLix.Subversion;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using WcStatusKind = ManagedSVN.WcStatusKind;

namespace PriveLix.Core
{
	public class OpenWebInterfaceCommand : TargettedCommand
    {
        /// <summary>
        /// Receives the finished URL, so the actual opening step is supplied from outside through
        /// the constructor.
        /// </summary>
        private readonly IOpenWebInterfaceExecutor executor;

        public OpenWebInterfaceCommand(CommandContext ctx, ICommandTargetProvider targetProvider, IOpenWebInterfaceExecutor executor)
			: base(ctx, targetProvider)
		{
            this.executor = executor;
        }

		public override void Exec()
		{
            // One client serves the status, root and property queries and is disposed when Exec
            // ends; CancellationToken.None is passed because Exec offers no way to cancel.
            using (var client = new SvnClient())
            {
                var targets = TargetProvider.GetTargets();
                if (targets.Length == 0)
                    return;

                // Only the first target is opened; with three files selected, only targets[0] is
                // used.
                OpenWebInterface(client, targets[0], CancellationToken.None);
            }
        }

        private void OpenWebInterface(SvnClient client, Target target, CancellationToken cancellationToken)
        {
            // The path's case is corrected once, and every later call uses the corrected path.
            var path = FileNameCaseResolver.CorrectPath(target.Path);
            var status = FileStatusReceiver.GetStatus(client, path, cancellationToken);

            if (status.NodeStatus == WcStatusKind.Added)
            {
                Context.UIFactory.ShowMessageBox("Opening the web interface is not supported for locally added files and folders.");
                return;
            }

            if (status.NodeStatus == WcStatusKind.Deleted)
            {
                Context.UIFactory.ShowMessageBox("Opening the web interface is not supported for deleted files and folders.");
                return;
            }

            // ResolveWebViewerURL needs both values, so a null URL or a negative revision stops
            // the command here with a message.
            if (status.Url == null || status.Revision < 0)
            {
                var message = string.Format("Cannot determine the web interface URL for '{0}'.", path);
                Context.UIFactory.ShowMessageBox(message);
                return;
            }

            var rootInfo = client.GetRepositoryRoot(path);
            // The base implementation returns null, so no line is given unless a subclass
            // overrides it.
            var lineNumber = GetLineNumber(cancellationToken);

            var projectProperties = new ProjectProperties(client.GetPropertyList(path, true));
            string url;
            try
            {
                // Two failures become dialogs, one for missing viewer properties and one for an
                // invalid property value; any other exception propagates out of Exec.
                url = projectProperties.ResolveWebViewerURL(
                    rootInfo.URL,
                    status.Url,
                    status.Revision,
                    lineNumber);
            }
            catch (WebViewerPropertyNotConfiguredException)
            {
                var parentWindow = Context.VisualStudio.GetMainWindow();
                var result = Context.UIFactory.ShowThemedMessageBox(parentWindow.Handle,
                    "Web interface properties are not configured",
                    "To use the Open in Web Interface command, configure the web interface properties for this project.",
                    ThemedMessageBoxConstants.Icon.Information,
                    ThemedMessageBoxConstants.CommonButton.Ok,
                    new ThemedMessageBoxButton[]
                    {
                        new ThemedMessageBoxButton { Text = "Learn how to configure web interface properties" }
                    },
                    true);

                // Only a ButtonIndex of 0 opens the configuration help page; in every case the
                // method returns without opening a URL.
                if (result.ButtonIndex == 0)
                {
                    System.Diagnostics.Process.Start("https://help.example/go/1052");
                }

                return;
            }
            catch (WebViewerPropertyInvalidException exception)
            {
                var parentWindow = Context.VisualStudio.GetMainWindow();
                Context.UIFactory.ShowThemedMessageBox(parentWindow.Handle,
                    "Invalid web interface project property",
                    exception.Message,
                    ThemedMessageBoxConstants.Icon.Error,
                    ThemedMessageBoxConstants.CommonButton.Ok);
                return;
            }

            executor.Open(url);
        }

        /// <summary>
        /// Gets the line number of the line in the source associated with the
        /// current caret position.
        /// </summary>
        protected virtual int? GetLineNumber(CancellationToken cancellationToken)
        {
            return null;
        }

        protected override bool IsApplicableForTarget(Target target)
        {
            // Applicability uses Context.StatusProvider rather than the SvnClient status query
            // that Exec performs.
            var rawStatus = Context.StatusProvider.GetStatus(target.Path).RawStatus;

            switch (rawStatus.NodeStatus)
            {
                case WcStatusKind.Normal:
                case WcStatusKind.Missing:
                case WcStatusKind.Replaced:
                case WcStatusKind.Modified:
                case WcStatusKind.Merged:
                case WcStatusKind.Conflicted:
                case WcStatusKind.Obstructed:
                case WcStatusKind.External:
                case WcStatusKind.Incomplete:
                    return true;
                // Added and Deleted stay applicable here; OpenWebInterface is where they are
                // refused with a message.
                case WcStatusKind.Added:
                case WcStatusKind.Deleted:
                    return true;
                // These statuses, and any unlisted one, have no repository item to show.
                case WcStatusKind.None:
                case WcStatusKind.Unversioned:
                case WcStatusKind.Ignored:
                    return false;
                default:
                    return false;
            }
        }

        protected override bool IsMultiSelectionSupported()
        {
            return true;
        }

		public override CommandStatus GetStatus()
		{
			// Any base result other than Enabled collapses to Disabled; otherwise
			// VirtualSingleHelper decides the status from the targets.
			if (base.GetStatus() != CommandStatus.Enabled)
			    return CommandStatus.Disabled;

			var targets = TargetProvider.GetTargets();
			return VirtualSingleHelper.GetStatus(targets);
		}

		public override string GetText()
		{
			var targets = TargetProvider.GetTargets();
			// Both format strings go to VirtualSingleHelper, which chooses between the one with a
			// {0} slot and the plain one based on the targets.
			return VirtualSingleHelper.GetVirtualSingleCommandName(targets,
				"Open Web Inter&face{0}",
				"Open in Web Inter&face");
		}
	}
}

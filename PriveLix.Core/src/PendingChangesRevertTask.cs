/*
 * Reverts a fixed set of paths in one working copy and reports progress. Execute stores the site
 * and its output window in fields, writes a start line, and subscribes OnItemOperation to the
 * client for the duration of the revert. OnItemOperation relies on those fields, so it only works
 * while Execute is running. A cancellation is logged as a plain line; any other failure is written
 * to the output, the window is activated, and a message box is shown.
 */
using System;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using ManagedSVN;

namespace PriveLix.Core
{
	public class PendingChangesRevertTask
	{
		private readonly IOptionsAccessor optionsAccessor;
		private readonly string wcRoot;
		private readonly string[] targets;
		private readonly bool recursive;
		private readonly Client client;

		private readonly NotifyMessageBuilder messageBuilder;

		private IOutputWindow outputWindow;
		private IOperationExecutorSite site;


		public PendingChangesRevertTask(IOptionsAccessor optionsAccessor, string wcRoot, string[] targets, bool recursive, Client client)
		{
			this.optionsAccessor = optionsAccessor;
			this.wcRoot = wcRoot;
			this.client = client;
			this.targets = targets;
			this.recursive = recursive;

			this.messageBuilder = new NotifyMessageBuilder();
		}

		public void Execute(IOperationExecutorSite site)
		{
			// The builder is reset on each run, so a second Execute starts from a clean state.
			messageBuilder.Reset();

			this.site = site;
			outputWindow = site.OutputWindow;
			outputWindow.Clear();

			try
			{
				// The options flag decides whether the output window may take the current pane or
				// is activated without the caret.
				if (optionsAccessor.GetAlwaysShowCommandLogFlag())
				{
					outputWindow.Activate(true, ActivateWindow.DoNotChangeCurrentPane);
				}
				else
				{
					outputWindow.Activate(true, ActivateWindow.ArtificalCaretOff);
				}
				outputWindow.Write(messageBuilder.GetRevertStart());

				client.ItemOperation += OnItemOperation;
				client.Revert(targets, recursive, null);
				client.ItemOperation -= OnItemOperation;
			}
			catch (Exception ex)
			{
				// Cancellation is treated as a normal outcome and gets no error box.
				if (PriveLix.Utils.ExceptionMessageRetriever.IsCanceledError(ex))
				{
					outputWindow.Write("Revert operation has been canceled.");
				}
				else
				{
					string message = ExceptionMessageRetriever.GetMessage(ex);
					outputWindow.Write(string.Format("Revert failed: {0}", message));
					outputWindow.Activate(true, ActivateWindow.ArtificalCaretOn);
					site.ShowErrorMessageBox(message);
				}
			}
		}

		private void OnItemOperation(WcNotify notify)
		{
			string message = messageBuilder.GetMessage(wcRoot, notify);
			outputWindow.Write(string.Format("{0}\r\n", message));
			string statusBarMsg = string.Format("Path: {0}", NotifyMessageBuilder.GetRelativePath(wcRoot, notify.path));
			site.SetProgress(0, statusBarMsg);
		}
	}
}

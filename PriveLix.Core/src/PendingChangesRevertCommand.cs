/*
 * Provides the Revert command for the pending-changes list. GetStatus and GetText rebuild
 * selection statistics through CollectTargets on every call, so the menu state and label follow
 * the current selection. Exec runs ExecImpl through OperationWrapper. ExecImpl asks the user to
 * confirm, reduces the selection to root targets, and runs a recursive PendingChangesRevertTask
 * inside a modal progress dialog.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PriveLix.Utils;
using PriveLix.VS.Interface;
using ManagedSVN;

namespace PriveLix.Core
{
	public class PendingChangesRevertCommand : VisualStudioCommand
	{
		private readonly IPendingChangesController controller;

		public PendingChangesRevertCommand(CommandContext ctx, IPendingChangesController controller) : base(ctx)
		{
			this.controller = controller;
		}

		public override void Exec()
		{
			OperationWrapper.Run(new MethodInvoker(ExecImpl), Context.VisualStudio, Context.Coordinator,
								  Context.InternalDiffController, Context.InternalDiffCommandExecutor);
		}

		public override CommandStatus GetStatus()
		{
			CommandStatus status = base.GetStatus();
			// Any base status other than Enabled, whatever its kind, is reported as Disabled.
			if (status != CommandStatus.Enabled)
			{
				return CommandStatus.Disabled;
			}

			IEnumerable<IPendingChangesItem> modifiedItems = controller.GetSelection();
			SelectionStats stats;
			CollectTargets(Context.WcRootControl.GetWCRootDirectory(), modifiedItems, out stats);
			// CollectTargets sets IsEmpty and VersionedPresent together, so this check and the
			// next one reject the same selections.
			if (stats.IsEmpty)
			{
				return CommandStatus.Disabled;
			}

			if (!stats.VersionedPresent)
			{
				return CommandStatus.Disabled;
			}

			return CommandStatus.Enabled;
		}

		public override string GetText()
		{
			IEnumerable<IPendingChangesItem> modifiedItems = controller.GetSelection();
			SelectionStats stats;
			CollectTargets(Context.WcRootControl.GetWCRootDirectory(), modifiedItems, out stats);
			// The label switches to the recursive wording when any selected versioned item is a
			// folder.
			return (stats.VersionedFolderPresent) ? "&Revert Recursively..." : "&Revert Changes...";
		}

		private void ExecImpl()
		{
			IEnumerable<IPendingChangesItem> modifiedItems = controller.GetSelection();
			SelectionStats selStats;
			Target[] selectedTargets = CollectTargets(Context.WcRootControl.GetWCRootDirectory(), modifiedItems, out selStats);
			// The confirmation text and the revert task use these roots rather than every selected
			// target.
			Target[] roots = Target.GetRoots(selectedTargets);

			DialogResult result;
			// Selecting the working-copy root gets its own revert-all warning instead of a list of
			// roots.
			if (selStats.WCRootPresent)
			{
				result = MessageBox.Show(Context.VisualStudio.GetMainWindow(), PendingChangesRevertMessages.RevertAllConfirmationText,
					PendingChangesRevertMessages.ConfirmationTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
			}
			else
			{
				result = MessageBox.Show(Context.VisualStudio.GetMainWindow(), PendingChangesRevertMessages.ConfirmationText(roots),
					PendingChangesRevertMessages.ConfirmationTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
			}
			if (result != DialogResult.OK)
			{
				return;
			}

			using (Client client = new Client())
			{
				// The revert runs with recursive set to true, so selected folders are reverted
				// together with their contents.
				PendingChangesRevertTask revertTask = new PendingChangesRevertTask(Context.OptionsAccessor, Context.WcRootControl.GetWCRootDirectory(), Target.ToPathArray(roots), true, client);
				using (OperationStatusDialog dlg = new OperationStatusDialog())
				{
					dlg.SetTitle(PendingChangesRevertMessages.ProgressTitle);
					// The dialog shows a first progress line and a second blank one, and Cancel
					// stays disabled for the whole revert.
					dlg.SetProgress(0, "Preparing...");
					dlg.SetProgress(1, string.Empty);
					dlg.EnableCancelButton(false);
					ModalOperationSite.Execute(revertTask.Execute, Context.VisualStudio.GetMainWindow(),
												dlg, Context.Coordinator.OutputWindow);
				}
			}
		}

		/// <summary>
		/// A summary of one selection, filled in by CollectTargets.
		/// </summary>
		private struct SelectionStats
		{
			public bool WCRootPresent;
			public bool VersionedPresent;
			public bool IsEmpty;
			public bool VersionedFolderPresent;
		}

		private static Target[] CollectTargets(string wcRoot, IEnumerable<IPendingChangesItem> selection, out SelectionStats stats)
		{
			List<Target> targets = new List<Target>();
			stats.WCRootPresent = false;
			stats.VersionedPresent = false;
			stats.IsEmpty = true;
			stats.VersionedFolderPresent = false;
			// Every item in the selection must be a PendingChangesItem; the foreach casts each
			// one, and any other implementation throws InvalidCastException.
			foreach (PendingChangesItem item in selection)
			{
				// The root is detected by comparing the item title with the root path, even when
				// the item itself is unversioned.
				if (FileUtils.ArePathsEqual(item.Title, wcRoot))
				{
					stats.WCRootPresent = true;
				}
				// Only items with a versioned status become targets, so a selection of only
				// unversioned or ignored items leaves IsEmpty true.
				if (IsVersionedStatus(item.RawStatus))
				{
					stats.IsEmpty = false;
					stats.VersionedPresent = true;
					if (item.IsFolder)
					{
						stats.VersionedFolderPresent = true;
					}
					targets.Add(new Target(item.FullPath, item.IsFolder ? TargetKind.Folder : TargetKind.File, false));
				}
			}
			return targets.ToArray();
		}

		/// <summary>
		/// Modified, Added, Conflicted and the other listed kinds count as versioned. None,
		/// Unversioned, Ignored and any kind not listed return false.
		/// </summary>
		private static bool IsVersionedStatus(RawStatus rawStatus)
		{
			switch (rawStatus.NodeStatus)
			{
				case WcStatusKind.None:
				case WcStatusKind.Unversioned:
				case WcStatusKind.Ignored:
					return false;
				case WcStatusKind.Normal:
				case WcStatusKind.Added:
				case WcStatusKind.Missing:
				case WcStatusKind.Deleted:
				case WcStatusKind.Replaced:
				case WcStatusKind.Modified:
				case WcStatusKind.External:
				case WcStatusKind.Incomplete:
				case WcStatusKind.Obstructed:
				case WcStatusKind.Conflicted:
				case WcStatusKind.Merged:
					return true;
				default:
					return false;
			}
		}
	}
}

/*
 * A Visual Studio command that reverts property changes on folders chosen in the pending-changes
 * view. GetStatus enables it only for one selected folder that is versioned and has modified
 * properties, and CollectTargets applies the same two tests. Exec runs ExecImpl through
 * OperationWrapper; ExecImpl asks for confirmation, then hands the matching folder paths to a
 * PendingChangesRevertTask run by SimpleOperationSite.
 */
using System.Windows.Forms;

using PriveLix.VS.Interface;
using System.Collections.Generic;
using ManagedSVN;
using System.Collections;

namespace PriveLix.Core
{
    public class PendingChangesRevertPropertiesCommand : VisualStudioCommand
    {
        private readonly IPendingChangesController controller;

        public PendingChangesRevertPropertiesCommand(CommandContext ctx, IPendingChangesController controller)
            : base(ctx)
        {
            this.controller = controller;
        }

        public override void Exec()
        {
            OperationWrapper.Run(new MethodInvoker(ExecImpl), Context.VisualStudio, Context.Coordinator, Context.InternalDiffController, Context.InternalDiffCommandExecutor);
        }

        public override CommandStatus GetStatus()
        {
            // Any base state other than Enabled is reported as UnSupported.
            if (base.GetStatus() != CommandStatus.Enabled)
                return CommandStatus.UnSupported;

            IList<IPendingChangesItem> selection = this.controller.GetSelection();

            if (selection.Count == 1)
            {
                // The cast expects the controller to return PendingChangesItem objects; any other
                // implementation throws InvalidCastException here.
                PendingChangesItem item = (PendingChangesItem)selection[0];
                if (item.IsFolder && IsVersionedStatus(item.RawStatus) && IsPropertyModifiedStatus(item.RawStatus))
                    return CommandStatus.Enabled;
            }

            return CommandStatus.UnSupported;
        }

        private void ExecImpl()
        {
            IEnumerable<IPendingChangesItem> selection = this.controller.GetSelection();

            // The selection is filtered again with the same tests, so only qualifying folders
            // become targets, each marked as a folder.
            Target[] targets = CollectTargets(selection);

            DialogResult result = MessageBox.Show(Context.VisualStudio.GetMainWindow(),
                PendingChangesRevertPropertiesMessages.ConfirmationText(targets),
                PendingChangesRevertPropertiesMessages.ConfirmationTitle,
                MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            // Anything but OK stops before any SVN work.
            if (result != DialogResult.OK)
                return;

            // The Client lives only for the task's run and is disposed once
            // SimpleOperationSite.Execute returns.
            using (Client client = new Client())
            {
                PendingChangesRevertTask task = new PendingChangesRevertTask(Context.OptionsAccessor, Context.WcRootControl.GetWCRootDirectory(), Target.ToPathArray(targets), false, client);
                SimpleOperationSite.Execute(task.Execute, Context.VisualStudio.GetMainWindow(), Context.Coordinator.OutputWindow);
            }
        }

        private static Target[] CollectTargets(IEnumerable<IPendingChangesItem> selection)
        {
			List<Target> targets = new List<Target>();
			foreach (PendingChangesItem item in selection)
			{
				if (item.IsFolder && IsVersionedStatus(item.RawStatus) && IsPropertyModifiedStatus(item.RawStatus))
					targets.Add(new Target(item.FullPath, TargetKind.Folder, false));
			}

			return targets.ToArray();
        }

		private static bool IsVersionedStatus(RawStatus rawStatus)
		{
			// Node status: none, unversioned and ignored mean not under version control; each
			// listed tracked state, including missing, deleted and conflicted, counts as
			// versioned, and unknown kinds fall to false.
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
				case WcStatusKind.Merged:
				case WcStatusKind.Conflicted:
				case WcStatusKind.Obstructed:
				case WcStatusKind.External:
				case WcStatusKind.Incomplete:
					return true;
				default:
					return false;
			}
		}

		private static bool IsPropertyModifiedStatus(RawStatus rawStatus)
		{
			// Property status: none, normal and unversioned mean no property change; added through
			// obstructed count as changed; ignored, external, incomplete and unknown kinds do not.
			switch (rawStatus.PropStatus)
			{
				case WcStatusKind.None:
				case WcStatusKind.Normal:
				case WcStatusKind.Unversioned:
					return false;
				case WcStatusKind.Added:
				case WcStatusKind.Missing:
				case WcStatusKind.Deleted:
				case WcStatusKind.Replaced:
				case WcStatusKind.Modified:
				case WcStatusKind.Merged:
				case WcStatusKind.Conflicted:
				case WcStatusKind.Obstructed:
					return true;
				case WcStatusKind.Ignored:
				case WcStatusKind.External:
				case WcStatusKind.Incomplete:
				default:
					return false;
			}
		}
    }
}

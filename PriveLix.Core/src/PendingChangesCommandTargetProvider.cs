/*
 * Turns the pending-changes selection into command targets, one per selected item, marked as
 * folder or file by the item's IsFolder flag; an empty selection yields an empty array.
 */
using System;
using System.Collections.Generic;
using PriveLix.VS.Interface;


namespace PriveLix.Core
{
    public class PendingChangesCommandTargetProvider : ICommandTargetProvider
    {
        private readonly IPendingChangesController controller;

        public PendingChangesCommandTargetProvider(IPendingChangesController controller)
        {
            this.controller = controller;
        }

        public Target[] GetTargets()
        {
            IEnumerable<IPendingChangesItem> selection = controller.GetSelection();

            List<Target> targets = new List<Target>();

            // Targets keep the order in which the controller returns the selection.
            foreach (IPendingChangesItem item in selection)
            {
                String path = item.FullPath;
                targets.Add(new Target(path, item.IsFolder ? TargetKind.Folder : TargetKind.File, false));
            }

            return targets.ToArray();
        }
    }
}

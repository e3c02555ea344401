/*
 * Base for commands that launch TortoiseSVN on the selected targets. Exec first checks that the
 * installed TortoiseSVN can handle the newest working copy format among the known roots, then lets
 * the subclass build an executor. The subclass hands it to InvokeTortoiseExecutor, which either
 * runs it inside the modal wrapper or starts it directly. Failures on that path are shown in a
 * message box parented to the main window.
 */
using System;
using System.Windows.Forms;
using PriveLix.TSVN;
using PriveLix.UI;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public abstract class TortoiseSvnCommand : TargettedCommand
    {
        /// <summary>
        /// When true, open documents are saved before TortoiseSVN starts, and a failed save cancels
        /// the command.
        /// </summary>
        public bool SaveAll = true;

        protected TortoiseSvnCommand(
            CommandContext ctx,
            ICommandTargetProvider targetProvider)
            : base(ctx, targetProvider)
        {
        }

        public override void Exec()
        {
            try
            {
                WcRootSet wcRoots = Context.WcRootControl.GetWCRoots();

                // A false result ends the command without running TortoiseSVN and without any
                // message from this method.
                if (!TortoiseSvnUtils.ValidateInstalledVersion(Context.VisualStudio.GetMainWindow().Handle, Context.UIFactory, Context.TortoiseSvn, wcRoots.MaxWCFormat))
                {
                    return;
                }

                ExecTortoise();
            }
            catch (CorruptedTortoiseSvnException)
            {
                // Missing binaries get the repair instructions instead of the generic text and are
                // not logged; this catch has to stay before the general one.
                MessageBox.Show(
                   Context.VisualStudio.GetMainWindow(),
                   TortoiseSvnPrompts.CorruptedInstallation(),
                   "PriveLix",
                   MessageBoxButtons.OK,
                   MessageBoxIcon.Error
               );
            }
            catch (Exception e)
            {
                // Any other failure is logged and its message shown to the user.
                Log.ReportException(e);
                MessageBox.Show(
                    Context.VisualStudio.GetMainWindow(),
                    string.Format("Failure on running TortoiseSVN:\r\n{0}", e.Message), 
                    "PriveLix",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
            }
        }

        protected void InvokeTortoiseExecutor(ITortoiseSvnExecutor executor, bool runModal)
        {
            if (runModal)
            {
                TortoiseSvnModalOperationWrapper.Run(executor, Context.VisualStudio, Context.Coordinator,
                    Context.InternalDiffController, Context.InternalDiffCommandExecutor, SaveAll);
            }
            else
            {
                // Without the modal wrapper the save happens here, and the process returned by
                // Start is not kept, so the command neither waits for it nor tracks file changes.
                if (SaveAll && !Context.VisualStudio.SaveAll())
                {
                    return;
                }
                executor.Start();
            }
        }

        protected override bool IsApplicableForTarget(Target target)
        {
            // Only versioned targets make the command applicable.
            return CommandHelper.IsVersionedTarget(Context, target);
        }

        protected abstract void ExecTortoise();
    }
}

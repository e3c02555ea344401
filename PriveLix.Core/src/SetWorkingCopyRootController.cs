using System.Windows.Forms;
using PriveLix.UI;
using PriveLix.Utils;

namespace PriveLix.Core
{
    /// <summary>
    /// Runs the working copy root dialog: fills it from the solution's current setting, verifies a
    /// manually given folder on OK and stores the choice (null for automatic detection) in the
    /// solution, which reconnects the subsystems through WCRootChanged.
    /// </summary>
    public class SetWorkingCopyRootController
    {
        private readonly WorkingCopyRootDialog dialog;
        private readonly CommandContext context;
        private readonly IWin32Window owner;
        private string solutionDirectory;

        public SetWorkingCopyRootController(WorkingCopyRootDialog dialog, CommandContext context, IWin32Window owner)
        {
            this.dialog = dialog;
            this.context = context;
            this.owner = owner;
        }

        public void Exec()
        {
            IWcRootControl wcRootControl = context.WcRootControl;
            string manualPath = wcRootControl.GetManualWCRootRelativePath();

            solutionDirectory = FileUtils.GetParentName(context.VisualStudio.GetSolutionFileName());
            dialog.SolutionDirectory = solutionDirectory;
            dialog.AutomaticMode = manualPath == null;
            dialog.WcRootPath = manualPath ?? wcRootControl.GetAutomaticWCRootRelativePath();

            dialog.OkButtonClicked += OnOkButtonClicked;
            try
            {
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                    return;
            }
            finally
            {
                dialog.OkButtonClicked -= OnOkButtonClicked;
            }

            wcRootControl.SetWCRootRelativePath(dialog.AutomaticMode ? null : dialog.WcRootPath.Trim());
        }

        private void OnOkButtonClicked()
        {
            if (dialog.AutomaticMode || SetWorkingCopyRootVerificator.Verify(dialog, dialog.WcRootPath.Trim(), solutionDirectory))
                dialog.CloseDialog();
        }
    }
}

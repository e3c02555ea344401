/*
 * Lets the user choose how the working copy root is found: automatically, or from a path stored
 * relative to the folder of the open solution. The constructor reads the saved manual path, and a
 * null path means automatic mode. Browse and CommitChanges both resolve the manual path against
 * the solution's parent folder. CommitChanges writes the chosen setting back through
 * WcRootControl, while ChangeMode guards entry into manual mode.
 */
using System.IO;
using PriveLix.Subversion;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class ConfigureWcRootViewModel : ObservableObject, IConfigureWcRootViewModel
    {
        /// <summary>
        /// Supplies WcRootControl for reading and storing the setting, VisualStudio for the
        /// solution path, and UIFactory for message boxes.
        /// </summary>
        private readonly CommandContext context;

        private bool isAutomaticMode;
        public bool IsAutomaticMode
        {
            get { return this.isAutomaticMode; }
            set { this.SetProperty(ref this.isAutomaticMode, value); }
        }

        /// <summary>
        /// Evaluated on every read, so the automatic path is never cached in this view model.
        /// </summary>
        public string AutomaticRelpath => this.context.WcRootControl.GetAutomaticWCRootRelativePath();

        private string manualRelpath;
        public string ManualRelpath
        {
            get { return this.manualRelpath; }
            set { this.SetProperty(ref this.manualRelpath, value); }
        }

        public string MoreInformationLink => "https://docs.vendor.example/go/1031";

        public ConfigureWcRootViewModel(CommandContext context)
        {
            this.context = context;
            // A null manual path is the marker for automatic mode. It is turned into an empty
            // string below, so Path.Combine in Browse and CommitChanges gets a non-null argument
            // and yields the solution folder itself.
            this.manualRelpath = context.WcRootControl.GetManualWCRootRelativePath();
            if (this.manualRelpath == null)
            {
                this.isAutomaticMode = true;
            }
            else
            {
                this.isAutomaticMode = false;
            }

            if (this.manualRelpath == null)
            {
                this.manualRelpath = "";
            }
        }

        /// <summary>
        /// Returns false only when the user declines to keep a manual path that is not versioned.
        /// In that case nothing is stored. Automatic mode stores null, which clears any manual
        /// path.
        /// </summary>
        public bool CommitChanges()
        {
            if (this.isAutomaticMode)
            {
                this.context.WcRootControl.SetWCRootRelativePath(null);
            }
            else
            {
                using (var client = new SvnClient())
                {
                    var slnFileName = this.context.VisualStudio.GetSolutionFileName();
                    var parentPath = FileUtils.GetParentName(slnFileName);
                    var fullPath = Path.Combine(parentPath, this.manualRelpath);
                    // The check runs on the full path, but only the relative path is stored. Any
                    // answer other than Yes aborts the commit.
                    if (!client.IsVersionedPath(fullPath))
                    {
                        var result = this.context.UIFactory.ShowMessageBox(
                            "The working copy root path is not under Subversion. Are you sure you want to continue?",
                            MessageBoxConstants.Image.Warning, MessageBoxConstants.Button.YesNo,
                            MessageBoxConstants.Result.Cancel);

                        if (result != MessageBoxConstants.Result.Yes)
                        {
                            return false;
                        }
                    }
                }

                this.context.WcRootControl.SetWCRootRelativePath(this.manualRelpath);
            }

            return true;
        }

        /// <summary>
        /// Opens a folder picker at the current manual path, falling back to the solution folder
        /// when that path cannot be selected (for example, when it no longer exists). A valid
        /// choice is stored as a path relative to the solution folder.
        /// </summary>
        public void Browse(nint parentHandle)
        {
            var dlg = new FileOpenDialog(Utils.Win32.FOS.FOS_NOCHANGEDIR | Utils.Win32.FOS.FOS_PICKFOLDERS
                                         | Utils.Win32.FOS.FOS_FORCEFILESYSTEM | Utils.Win32.FOS.FOS_PATHMUSTEXIST);

            var slnFileName = this.context.VisualStudio.GetSolutionFileName();
            var parentPath = FileUtils.GetParentName(slnFileName);

            var initialPath = Path.Combine(parentPath, this.manualRelpath);
            if (!dlg.SetSelectedFolder(initialPath))
            {
                dlg.SetSelectedFolder(parentPath);
            }

            if (dlg.ShowDialog(parentHandle))
            {
                var selectedPath = dlg.GetResultFileName();
                var path = FileUtils.GetRelativePath(parentPath, selectedPath);

                // A result equal to the absolute input is treated as "no relative form exists", so
                // the current value stays unchanged.
                if (path == selectedPath)
                {
                    this.context.UIFactory.ShowMessageBox("The working copy root path cannot be located on a different volume than the solution.",
                        MessageBoxConstants.Image.Information, MessageBoxConstants.Button.OK,
                        MessageBoxConstants.Result.Cancel);
                    return;
                }

                // Assigned through the property so that change notification fires.
                this.ManualRelpath = path;
            }
        }

        /// <summary>
        /// Switching to automatic mode always succeeds. Manual mode needs an open solution, because
        /// the path is relative to it. With neither a solution nor a workspace open, the method
        /// returns false without a message.
        /// </summary>
        public bool ChangeMode(bool enableAutomaticMode)
        {
            if (enableAutomaticMode)
            {
                this.IsAutomaticMode = true;
                return true;
            }

            if (this.context.VisualStudio.IsSolutionOpen())
            {
                this.IsAutomaticMode = false;
                return true;
            }

            if (this.context.VisualStudio.IsWorkspaceOpen())
            {
                this.context.UIFactory.ShowMessageBox("Only automatic working copy root configuration is supported in the Folder View mode without an open solution.",
                        MessageBoxConstants.Image.Error, MessageBoxConstants.Button.OK,
                        MessageBoxConstants.Result.Cancel);
                return false;
            }

            return false;
        }
    }
}

/*
 * Connects the general options page to the stored options and to TortoiseSVN. The constructor
 * subscribes to the page's settings-button and save events. ActivatePage loads the project
 * ignores, the SSH client and the top-level menu flag onto the page. OnSaveChanges validates the
 * page and then writes back only the values that changed. A changed menu flag is also applied to
 * Visual Studio at once, while the other values are only persisted.
 */
using System;
using System.Windows.Forms;
using PriveLix.Subversion;
using PriveLix.TSVN;
using PriveLix.UI;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    internal class GeneralOptionsPageController
    {
        public GeneralOptionsPageController(IVisualStudio visualStudio, ITortoiseSvnClient tortoiseSVNClient, IOptionsAccessor optionsAccessor, GeneralOptionsPage page)
        {
            this.visualStudio = visualStudio;
            this.tortoiseSVNClient = tortoiseSVNClient;
            this.optionsAccessor = optionsAccessor;
            this.page = page;

            page.ShowTortoiseSetting += OnShowTortoiseSetting;
            page.SaveChanges += OnSaveChanges;
        }

        public void ActivatePage()
        {
            page.ProjectIgnores = optionsAccessor.GetNewProjectIgnores();
            page.SSHClient = optionsAccessor.GetSshClient();
            page.TopLevelMenuEnabled = optionsAccessor.GetTopLevelMenuEnabled();
        }

        /// <summary>
        /// Checks the installed TortoiseSVN version, passing the main window handle, before
        /// starting what ShowSettings returns; if the check returns false, nothing starts. No
        /// exception escapes the handler: a corrupted installation gets its own error box, and any
        /// other failure is logged and shown with its message. The specific catch must stay ahead
        /// of the general one.
        /// </summary>
        private void OnShowTortoiseSetting()
        {
            try
            {
                if (!TortoiseSvnUtils.ValidateInstalledVersion(visualStudio.GetMainWindow().Handle, visualStudio.UIFactory, this.tortoiseSVNClient, null))
                    return;

                this.tortoiseSVNClient.ShowSettings().Start();
            }
            catch (CorruptedTortoiseSvnException)
            {
                MessageBox.Show(this.visualStudio.GetMainWindow(), TortoiseSvnPrompts.CorruptedInstallation(), "PriveLix",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception exception)
            {
                Log.ReportException(exception);
                MessageBox.Show(this.visualStudio.GetMainWindow(), string.Format("Failure on running TortoiseSVN:\r\n{0}", exception.Message), "PriveLix",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns false as soon as OptionsVerificator rejects the page, before any value is
        /// written, so a failed check stores nothing.
        /// </summary>
        private bool OnSaveChanges(BaseOptionsPage sender)
        {
            if (!VerifyDialogFields(page))
                return false;


            // The ignore lists are compared element by element, so a reordered list counts as a
            // change and is saved.
            string[] projectIgnores1 = optionsAccessor.GetNewProjectIgnores();
            string[] projectIgnores2 = page.ProjectIgnores;
            if (!CompareArrays(projectIgnores1, projectIgnores2))
                optionsAccessor.SetNewProjectIgnores(projectIgnores2);


            if (optionsAccessor.GetSshClient() != page.SSHClient)
                optionsAccessor.SetSshClient(page.SSHClient);


            bool oldTopLevelMenuEnabled = optionsAccessor.GetTopLevelMenuEnabled();
            bool newTopLevelMenuEnabled = page.TopLevelMenuEnabled;
            if (oldTopLevelMenuEnabled != newTopLevelMenuEnabled)
            {
                optionsAccessor.SetTopLevelMenuEnabled(newTopLevelMenuEnabled);
                visualStudio.TopLevelMenuEnabled = newTopLevelMenuEnabled;
            }


            return true;
        }

        /// <summary>
        /// Order- and case-sensitive comparison. {"bin","obj"} against {"obj","bin"} differs at
        /// index 0 and returns false. Equal lengths with equal strings at every index return true.
        /// </summary>
        private static bool CompareArrays(string[] a, string[] b)
        {
            if (a.Length != b.Length)
                return false;
            for (int i = 0; i != a.Length; i++)
            {
                if (a[i] != b[i])
                    return false;
            }

            return true;
        }

        private bool VerifyDialogFields(IGeneralOptionsPage page)
        {
            return OptionsVerificator.Verify(page);
        }


        private readonly IVisualStudio visualStudio;
        private readonly ITortoiseSvnClient tortoiseSVNClient;
        private readonly IOptionsAccessor optionsAccessor;
        private readonly GeneralOptionsPage page;
    }
}

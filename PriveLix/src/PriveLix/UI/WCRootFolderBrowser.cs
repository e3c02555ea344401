/*
 * Lets the user pick a working copy root folder and returns it either as an absolute path or as a
 * path relative to the solution directory. It also builds a display string for the relative form.
 * Both browse methods open the folder dialog at the current value. They overwrite the ref argument
 * only when the user confirms, and return false otherwise.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Utils;

namespace PriveLix.UI {
	public class WcRootFolderBrowser {
        /// <summary>
        /// Example: "src" gives $(SolutionDir)\src\, while null or empty gives $(SolutionDir)\ with
        /// no doubled separator.
        /// </summary>
        public static string CreateWCRootViewString(string wcRootRelativePath) {
            string result = "$(SolutionDir)\\" + GetNotNullString(wcRootRelativePath);
            if (GetNotNullString(wcRootRelativePath).Length > 0) {
                result += "\\";
            }
            return result;
        }
        public static bool BrowseFullPath(ref string wcRootPath) {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.ShowNewFolderButton = false;
            dlg.Description = "Please select working copy root folder.";
            string fullPath = GetNotNullString(wcRootPath).Length > 0 ? Path.GetFullPath(wcRootPath) : string.Empty;
            dlg.SelectedPath = fullPath;
            if (dlg.ShowDialog() != DialogResult.OK) {
                return false;
            }
            wcRootPath = dlg.SelectedPath;
            return true;
        }
        public static bool Browse(string solutionDirectory, ref string wcRootRelPath, IWin32Window owner) {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.ShowNewFolderButton = false;
            dlg.Description = "Please select working copy root folder.";
            // The stored relative path is resolved against the solution directory, so the dialog
            // opens at the current root.
            string fullPath = Path.GetFullPath(Path.Combine(solutionDirectory, GetNotNullString(wcRootRelPath)));
            dlg.SelectedPath = fullPath;
            if (dlg.ShowDialog(owner) != DialogResult.OK) {
                return false;
            }
            try {
                wcRootRelPath = PathHelper.ExtractRelativePath(dlg.SelectedPath, solutionDirectory);
                return true;
            } catch (Exception ex) {
                string msg = "Error setting working copy root:\n" + ex.Message;
                MessageBox.Show(msg, "PriveLix", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }
        /// <summary>
        /// Treats null as empty so that the string concatenation and Path calls get a non-null
        /// value.
        /// </summary>
        private static string GetNotNullString(string value) {
            return value != null ? value : string.Empty;
        }
	}
}

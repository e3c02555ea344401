/*
 * Builds the user-facing texts shown while a solution is added to Subversion: validation errors,
 * yes/no confirmation questions and import results. Each member is a static function returning a
 * new string, most of them fixed texts, the rest splicing arguments into templates with
 * string.Format or a StringBuilder. Texts ending in "Do you want to proceed?" are worded as
 * questions for a yes/no prompt, the rest as plain errors or notices.
 */
using System;
using System.Text;
using PriveLix.Utils;

namespace PriveLix.Core
{
    public static class AddSolutionPrompts
    {
        #region Validation messages

        public static string NewRepoLocationIsNotSpecified()
        {
            return "Please specify folder for new repository.";
        }

        public static string NewRepoLocationIsNotEmpty()
        {
            return "The folder for new repository is not empty. Please specify another folder.";
        }

        public static string WorkingCopyRootIsUnderSvn()
        {
            return "Working copy root has already been added to Subversion.";
        }

        public static string WorkingCopyParentIsUnderSvn(string parent)
        {
            return string.Format("Folder '{0}' which contains the working copy root has already been added to Subversion.",
                                 parent);
        }

        /// <summary>
        /// Puts each folder on its own bulleted line between a header and a closing question; an
        /// empty array gives the header followed directly by a blank line.
        /// </summary>
        public static string SvnFoldersUnderWorkingCopyRoot(string[] folders)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("Following folders under working copy root has already been added to Subversion:\r\n");
            foreach (string folder in folders)
            {
                sb.Append("• ");
                sb.Append(folder);
                sb.Append("\r\n");
            }
            // The extra line break leaves a blank line between the folder list and the question.
            sb.Append("\r\n");

            sb.Append("Please ensure that your solution isn't already added to Subversion. Do you want to proceed?");

            return sb.ToString();
        }

        public static string SolutionItemsOutsideWorkingCopyRoot()
        {
            return "There are files or folders included into the solution but outside of the working copy:";
        }

        public static string WorkingCopyItemsOutsideSolution()
        {
            return "There are files under working copy root that are not included into the solution. Do you want to proceed?";
        }

        public static string RepositoryFolderIsNotEmpty()
        {
            return "Target repository folder is not empty. Do you want to proceed?";
        }

        public static string TargetPathIsFile()
        {
            return "Target repository path is a file.";
        }
        #endregion

        #region Import result messages
        public static string Success()
        {
            return "Solution successfully added to Subversion.";
        }

        public static string Failed()
        {
            return "Solution import process has been failed with error(s).";
        }

        public static string ThereAreUnavailableProjects()
        {
            return "There are unavailable projects in the solution. Do you want to proceed?";
        }
        #endregion

        /// <summary>
        /// The error text supplied by the caller goes on its own line after the fixed prefix.
        /// </summary>
        public static string InvalidWorkingCopyRoot(string errorMessage)
        {
            return string.Format("Invalid working copy root path:\r\n{0}", errorMessage);
        }

        public static string WorkingCopyRootIsNotSpecified()
        {
            return "Please specify folder for working copy root.";
        }

        public static string RepositoryIsNotAvailable(string errorMessage)
        {
            return string.Format("Repository is not available. Request was failed with following message:\n{0}", errorMessage);
        }

        public static string NewRepositoryConfirmation(string wcRoot, string url)
        {
            // The template uses {1}, the URL, before {0}, the working copy root, so the arguments
            // keep their declared order even though the URL is shown first.
            return string.Format("New repository with default structure (/trunk, /branches and /tags folders) will be created at '{1}'."
                + "\n\nYour solution at '{0}' will be bound to folder /trunk in the repository."
                + "\n\nAll files included in the solution will be added to Subversion.",
                                 wcRoot, url);
        }

        public static string ExistingRepositoryConfirmation(string wcRoot, string url)
        {
            return string.Format("Your solution at '{0}' will be bound to '{1}'."
                + "\n\nAll files included in the solution will be added to Subversion.",
                                 wcRoot, url);
        }

        /// <summary>
        /// Needs at least one entry in unexisting, because the parent name comes from the first
        /// entry; an empty array fails at index 0.
        /// </summary>
        public static string ExistingRepositoryConfirmation(string wcRoot, string url, string[] unexisting)
        {
            string rootName = URL.GetParentName(unexisting[0]);

            String list = String.Empty;
            foreach (string folder in unexisting)
            {
                list += folder.Substring(rootName.Length).TrimStart('/') + '\n';
            }

            // Placeholders map as {0} wcRoot, {1} rootName, {2} the built list and {3} url, so the
            // repository location named first is the parent name, not the full URL.
            return string.Format("Following subfolders will be created in existing repository at '{1}':\n{2}\n" 
                + "Folder '{0}' will be bound to '{3}'." 
                + "\n\nAll files included in the solution will be added to Subversion.",
                                 wcRoot, rootName, list, url);
        }

        public static string ThereAreItemsNotIncludedIntoSolution()
        {
            return
                "There are files or folders under the working copy root that are not included into the solution. Please examine log messages below and add these files to Subversion manually.";
        }
        
        public static string ThereAreImportLogMessages()
        {
            return "Please examine log messages listed below:";
        }

        public static string InvalidNewRepositoryPath()
        {
            return "Invalid new repository path.";
        }
        /// <summary>
        /// Overload of the message above that adds the error text on a new line after a colon.
        /// </summary>
        public static string InvalidNewRepositoryPath(string errorMessage)
        {
            return string.Format("Invalid new repository path:\r\n{0}", errorMessage);
        }
    }
}

/*
 * Supplies the fixed user-facing texts for checking out a repository folder: validation messages
 * for the repository URL and working copy root, yes/no questions, result messages and progress
 * texts. Each method returns a constant string and takes no arguments.
 */
namespace PriveLix.Core
{
    public static class OpenSolutionPrompts
    {
        public static string RepoLocationIsNotSpecified()
        {
            return "Please specify URL for an existing repository.";
        }

        public static string WcRootIsNotSpecified()
        {
            return "Please specify path to a working copy root folder.";
        }

        public static string WcRootIsAFile()
        {
            return "The path to working copy root is a file. Please specify path to a folder.";
        }

        /// <summary>
        /// Worded as a yes/no question, as are WcRootIsNotEmpty and TerminateConfirmation.
        /// </summary>
        public static string WcRootDoesNotExist()
        {
            return "The path to working copy root does not exist. Do you want to create specified folder?";
        }
        public static string WcRootIsNotEmpty()
        {
            return "The working copy root folder is not empty. Do you want to continue checkout into this folder?";
        }

        public static string Success()
        {
            return "Repository folder has been successfully checked out.";
        }

        public static string SolutionIsNotFound()
        {
            return "Repository folder has been successfully checked out but no one solution file found.";
        }

        public static string TerminateConfirmation()
        {
            return "Repository folder checkout will be terminated. Do you want to continue?";
        }

        /// <summary>
        /// Returns a composite format string whose {0} the caller fills with string.Format, e.g.
        /// string.Format(WcRootLocationHint(), @"C:\wc") gives "Working copy will be created at
        /// C:\wc.".
        /// </summary>
        public static string WcRootLocationHint()
        {
            return "Working copy will be created at {0}.";
        }

        public static string PreparingToCheckout()
        {
            return "Preparing to start checkout...";
        }

        public static string CheckoutCanceling()
        {
            return "Canceling checkout...";
        }

    }
}

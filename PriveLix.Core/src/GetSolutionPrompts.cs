/*
 * Supplies fixed user-facing texts for checking out into a working copy root. Three messages
 * concern the chosen folder being a file, missing or not empty, and two are progress lines for
 * starting and canceling the checkout. Each method takes no input and returns a literal.
 */
namespace PriveLix.Core
{
    public static class GetSolutionPrompts
    {
        public static string WcRootIsAFile()
        {
            return "The path to working copy root is a file. Please specify path to a folder.";
        }

        public static string WcRootDoesNotExist()
        {
            return "The path to working copy root does not exist. Do you want to create the specified folder?";
        }

        public static string WcRootIsNotEmpty()
        {
            return "The working copy root folder is not empty. Do you want to continue checkout into this folder?";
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

/*
 * Builds the texts written to the Output pane when a Visual Studio file operation cannot be
 * carried over to Subversion. Prompts that take an isDir flag name the item as Folder or File. The
 * simple forms quote the bare path, and the reason variants append a failure text after a colon.
 */
namespace PriveLix.Core
{
    public static class FileOpPrompts
    {
        private static string Item(string path, bool isDir)
        {
            // For a folder named lib this gives Folder 'lib'; for a file it gives File 'lib'.
            return string.Format(isDir ? "Folder '{0}'" : "File '{0}'", path);
        }

        public static string AlreadyRemoved(string path, bool isDir)
        {
            return string.Format("{0} is already scheduled for deletion and was skipped.", Item(path, isDir));
        }

        public static string NotAddedBecauseOutOfWc(string path, bool isDir)
        {
            // The two sentences are joined by a newline, so this prompt spans two lines where it
            // is shown.
            return string.Format(
                "{0} cannot be added to Subversion because it is out of working copy.\n" +
                "Please setup working copy root using PriveLix -> Set Working Copy Root menu.", Item(path, isDir));
        }

        public static string NotAddedBecauseOutOfWcSimple(string path)
        {
            return string.Format("'{0}' was not added to Subversion because it is out of working copy.", path);
        }

        public static string NotRemovedFromIgnore(string path, bool isDir)
        {
            return string.Format(
                "{0} is ignored by a pattern of its folder's svn:ignore property. The pattern was left in place.",
                Item(path, isDir));
        }

        public static string NotAddedBecauseDataObjectFormatUnknown(string path)
        {
            return string.Format("'{0}' was not added to Subversion: the format of the pasted or dropped data is unknown.", path);
        }

        public static string NotAddedAfterPaste()
        {
            return "Files were not added to Subversion after Paste!\n" + "Please report this error to PriveLix Ltd.";
        }

        public static string NotAdded(string path, string reason)
        {
            // The reason is inserted as given; FileOperationsExecutor and FileOpHelper pass the
            // message retrieved from the caught exception.
            return string.Format("'{0}' was not added to Subversion: {1}", path, reason);
        }

        public static string NotRenamed(string source, string destination, string reason)
        {
            // The source and the destination are both quoted, in that order, before the reason.
            return string.Format("'{0}' cannot be renamed to '{1}' in Subversion: {2}", source, destination, reason);
        }

        public static string NotCopied(string source, string destination, string reason)
        {
            return string.Format("'{0}' was not copied to '{1}' in Subversion: {2}", source, destination, reason);
        }

        public static string NotRemoved(string path, string reason)
        {
            return string.Format("'{0}' was not deleted from Subversion: {1}", path, reason);
        }
    }
}

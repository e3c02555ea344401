/*
 * Builds a merge caption from the last path part, so "C:\wc\a.cs" gives "a.cs [Merge]".
 */
namespace PriveLix.Core {
    using System;
    using System.IO;

    public static class InternalMergePrompts {
        public static String MergeCaption(String logicalPath) {
            return String.Format("{0} [Merge]", Path.GetFileName(logicalPath));
        }
    }
}

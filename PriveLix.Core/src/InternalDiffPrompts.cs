/*
 * Builds a diff window caption from the file name plus " [Diff]", and a tooltip that shows the
 * full path twice.
 */
using System;
using System.IO;

namespace PriveLix.Core {
    public static class InternalDiffPrompts {
        public static String DiffCaption(String logicalPath) {
            return String.Format("{0} [Diff]", Path.GetFileName(logicalPath));
        }

        public static String DiffTooltip(String logicalPath) {
            return String.Format("{0} (base) vs. {0} (working copy)", logicalPath);
        }
    }
}

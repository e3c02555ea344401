/*
 * Tells whether a path is under version control, judged only by the text status kind of its
 * RawStatus.
 */
namespace PriveLix.Core
{
    public static class QuickDiffPathStatusHelper
    {
        public static bool IsPathVersioned(RawStatus status)
        {
            switch (status.TextStatus)
            {
                case ManagedSVN.WcStatusKind.None:
                case ManagedSVN.WcStatusKind.Unversioned:
                case ManagedSVN.WcStatusKind.Ignored:
                    return false;
            }

            // Every kind not listed above falls through to here and counts as versioned.
            return true;
        }
    }
}

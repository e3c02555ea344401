namespace PriveLix.Core
{
    public static class QuickDiffPathStatusHelper
    {
        public static bool IsPathVersioned(RawStatus status)
        {
            switch (status.TextStatus)
            {
                case ManagedSVN.WcStatusKind.none:
                case ManagedSVN.WcStatusKind.unversioned:
                case ManagedSVN.WcStatusKind.ignored:
                    return false;
            }

            return true;
        }
    }
}

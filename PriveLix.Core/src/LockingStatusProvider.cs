using ManagedSVN;
using PriveLix.VS.Interface;
using System.IO;

namespace PriveLix.Core
{
    public class LockingStatusProvider
    {
        private IStatusProvider statusProvider;
        public LockingStatusProvider(IStatusProvider statusProvider)
        {
            this.statusProvider = statusProvider;
        }

        public LockStatusKind GetLockStatus(string path)
        {
            RawStatus rawStatus = this.statusProvider.GetActualStatus(path);

            // No info about lock status
            if (rawStatus.TextStatus == WcStatusKind.None)
                return LockStatusKind.None;

            // It is locked
            if (rawStatus.IsLocked)
            {
                return LockStatusKind.IsLocked;
            }
            // It is not Unversioned folder and read only (readonly flag not listed in XML status)
            if ((rawStatus.NodeStatus != WcStatusKind.Unversioned) && IsReadOnly(path))
            {
                // Ask the repository for svn:needs-lock property
                using (ManagedSVN.Client client = new ManagedSVN.Client())
                {
                    if (client.HasSvnNeedsLock(path))
                        return LockStatusKind.NeedsLock;
                }
            }
            return LockStatusKind.None;
        }

        public bool IsReadOnly(string path)
        {
            FileAttributes fileAttr = File.GetAttributes(path);

            bool result = (fileAttr & FileAttributes.ReadOnly) != 0;

            return result;
        }
    }
}

/*
 * Answers the editor's query-edit check for a set of documents through three host events: one
 * gives a file's lock status, one tests whether a file is read-only and one tries to take locks.
 * The files are classified first; then, depending on the query flag, the verdict is refused,
 * accepted or decided by a lock attempt. skipOriginal tells the caller whether its normal handling
 * should be bypassed. Each event must have a handler before it is used, since invoking one without
 * a handler throws.
 */
using System.Collections.Generic;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public class LockingHandler
    {
        public event TryToLockHandler TryToLock;
        public event GetLockStatusHandler GetLockStatus;
        public event IsReadOnlyHandler IsReadOnly;

        /// <summary>
        /// rgfQueryEdit is matched by equality against single values, so a combination of flags
        /// matches no case and leaves EditOK with skipOriginal false.
        /// </summary>
        public void OnQueryEditFiles(VSQueryEditFlags rgfQueryEdit, string[] rgpszMkDocuments, ref VSQueryEditResult editVerdict, ref VSQueryEditResultFlags moreInfo, out bool skipOriginal)
        {
            skipOriginal = false;

            editVerdict = VSQueryEditResult.QER_EditOK;
            moreInfo = 0;

            bool hasLocked;
            bool hasReadonlyNeedsLock;
            // paths holds only files whose status is NeedsLock.
            string[] paths = GetNeedToBeLockedFiles(rgpszMkDocuments, out hasLocked, out hasReadonlyNeedsLock);

            switch (rgfQueryEdit)
            {
                // Report-only refuses when a read-only file needs a lock. Otherwise, if some file
                // is already locked, it accepts and bypasses the normal handling.
                case VSQueryEditFlags.QEF_ReportOnly:
                    if (hasReadonlyNeedsLock) {
                        editVerdict = VSQueryEditResult.QER_EditNotOK;
                        moreInfo = VSQueryEditResultFlags.QER_ReadOnlyNotUnderScc | VSQueryEditResultFlags.QER_NoisyCheckoutRequired;
                        skipOriginal = true;
                    } else if (hasLocked) {
                        editVerdict = VSQueryEditResult.QER_EditOK;
                        moreInfo = 0;
                        skipOriginal = true;
                    }
                    break;
                case VSQueryEditFlags.QEF_ImplicitEdit:
                    if (hasReadonlyNeedsLock) {
                        editVerdict = VSQueryEditResult.QER_EditNotOK;
                        moreInfo = VSQueryEditResultFlags.QER_ReadOnlyNotUnderScc | VSQueryEditResultFlags.QER_NoisyCheckoutRequired;
                        skipOriginal = true;
                    }
                    break;
                case VSQueryEditFlags.QEF_AllowInMemoryEdits:
                case VSQueryEditFlags.QEF_DisallowInMemoryEdits:
                case VSQueryEditFlags.QEF_SuppressNotifications:
                    // One call locks every file that needs a lock, including files that are not
                    // read-only.
                    if (hasReadonlyNeedsLock)
                    {
                        if (TryToLock(paths))
                        {
                            editVerdict = VSQueryEditResult.QER_EditOK;
                            moreInfo = VSQueryEditResultFlags.QER_MaybeCheckedout;
                        }
                        else
                        {
                            editVerdict = VSQueryEditResult.QER_EditNotOK;
                            moreInfo = VSQueryEditResultFlags.QER_ReadOnlyNotUnderScc | VSQueryEditResultFlags.QER_CheckoutCanceledOrFailed | VSQueryEditResultFlags.QER_InMemoryEditNotAllowed;
                        }

                        skipOriginal = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// IsReadOnly is asked only until it first returns true, so the remaining files are not
        /// tested. Statuses other than IsLocked and NeedsLock are ignored.
        /// </summary>
        private string[] GetNeedToBeLockedFiles(IEnumerable<string> paths, out bool hasLocked, out bool hasReadonlyNeedsLock)
        {
            hasLocked = false;
            hasReadonlyNeedsLock = false;

            List<string> needToLock = new List<string>();

            foreach (var path in paths)
            {
                switch (GetLockStatus(path))
                {
                    case LockStatusKind.IsLocked:
                        hasLocked = true;
                        break;
                    case LockStatusKind.NeedsLock:
                        needToLock.Add(path);
                        if (!hasReadonlyNeedsLock)
                            hasReadonlyNeedsLock = IsReadOnly(path);
                        break;
                }
            }

            return needToLock.ToArray();
        }
    }
}

/*
 * Declares a callback that maps a path to its lock status kind.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;
using ManagedSVN;
using PriveLix.UI;
using PriveLix.Utils;
using PriveLix.VS.Interface;

namespace PriveLix.Core
{
    public delegate LockStatusKind GetLockStatusHandler(string path);
}

/*
 * Deletes the given paths by moving them to the Recycle Bin, with the given window as owner.
 */
using System.Windows.Forms;
using PriveLix.Utils;
using System.Collections.Generic;

namespace PriveLix.Core
{
    public static class DeleteUnversionedItemExecutor
    {
        public static void Delete(IWin32Window wnd, IList<string> paths)
        {
            FileUtils.DeleteToRecycleBin(wnd, paths, true);
        }
    }
}

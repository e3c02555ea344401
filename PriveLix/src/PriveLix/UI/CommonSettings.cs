/*
 * Fixed keyboard shortcuts for opening a tab (Ctrl+N) and closing one (Ctrl+W), combined from key
 * flags on each read.
 */
using System.Windows.Forms;

namespace PriveLix.UI
{
    public static class CommonSettings
    {
        public static Keys NewTabShortcut
        {
            get
            {
                return Keys.Control | Keys.N;
            }
        }

        public static Keys CloseTabShortcut
        {
            get
            {
                return Keys.Control | Keys.W;
            }

        }
    }
}

/*
 * Drives the host's status-bar icons (path status, lock count, info) and gives Solution Explorer
 * icons in normal or high-contrast form.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PriveLix.VS.Interface
{
    public interface IVisualStudioStatusIcons
    {
        void SetStatusBarStatusIcon( PathStatus status );
        void SetStatusBarLockIcon( int lockCount );
        void SetStatusBarInfoIcon( bool show );
        void SetHighContrastIcons( bool highContrast );
        void ConnectStatusIcons();
        void DisconnectStatusIcons();
        Icon[] GetSolutionExplorerIcons( bool highContrast );
    }
}

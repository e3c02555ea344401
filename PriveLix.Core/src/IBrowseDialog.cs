/*
 * Declares a tree browse dialog, its nodes and the disposable model behind it. The dialog raises
 * Loaded and BeforeExpand events, and nodes are built with AddRoot and AddChild. The model
 * connects to a URL and lists directories by relative path.
 */
using System;
using ManagedSVN;

namespace PriveLix.Core
{
    public interface IBrowseDialog
    {
        System.Windows.Forms.IWin32Window Window { get; }
        IBrowseDialogNode SelectedNode { get; }

        bool ShowModalDialog(System.Windows.Forms.IWin32Window owner);

        void ShowErrorMessageBox(string message);

        IBrowseDialogNode AddRoot(string text);

        void CancelDialog();

        event System.Windows.Forms.MethodInvoker Loaded;
        event BeforeExpandDelegate BeforeExpand;
    }

    public interface IBrowseDialogNode
    {
        IBrowseDialogNode AddChild(string text);

        /// <summary>
        /// Shows or hides a node's expand marker independently of whether children have been added.
        /// </summary>
        void SetPlusIcon(bool visible);

        void Expand();
        void Select();

        /// <summary>
        /// Holds any caller object; the interface fixes no type.
        /// </summary>
        object Tag { get; set; }
    }

    public interface IBrowseModel : IDisposable
    {        
        string Connect(string url);
        String GetRepositoryRootUrl();
        string[] GetDirectories(string relativePath);
    }
}

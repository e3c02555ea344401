/*
 * A tree view that can show the expand button on a node whose children are not loaded yet, hide
 * its horizontal scroll bar and take the Explorer look. SetPlusIcon gives such a node a blank
 * placeholder child, which is taken away again before the node expands, so BeforeExpand handlers
 * find the node empty and fill it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PriveLix.UI
{
  public class TreeViewEx : TreeView
  {
    private const int TVS_NOHSCROLL = 0x8000;

    /// <summary>
    /// Marks the placeholder child; only the reference is compared.
    /// </summary>
    private static readonly object PlaceholderTag = new object();

    private bool noHorizontalScroll;

    private TreeNode selectedNode;

    [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
    private static extern int SetWindowTheme(IntPtr hWnd, string pszSubAppName, string pszSubIdList);

    public bool NoHorizontalScroll
    {
      get { return this.noHorizontalScroll; }
      set
      {
        this.noHorizontalScroll = value;
        if (IsHandleCreated)
        {
          RecreateHandle();
        }
      }
    }

    /// <summary>
    /// Applied when the handle is created; the Explorer theme exists on Windows only.
    /// </summary>
    public bool UseExplorerTheme { get; set; }

    protected override CreateParams CreateParams
    {
      get
      {
        CreateParams createParams = base.CreateParams;
        if (this.noHorizontalScroll)
        {
          createParams.Style |= TVS_NOHSCROLL;
        }
        return createParams;
      }
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);

      if (UseExplorerTheme && Environment.OSVersion.Platform == PlatformID.Win32NT)
      {
        SetWindowTheme(Handle, "explorer", null);
      }
    }

    /// <summary>
    /// Still answers once the handle is gone (a closed dialog), as on Windows; Mono's TreeView forgets it then.
    /// </summary>
    public new TreeNode SelectedNode
    {
      get { return IsHandleCreated ? base.SelectedNode : this.selectedNode; }
      set { base.SelectedNode = this.selectedNode = value; }
    }

    protected override void OnHandleDestroyed(EventArgs e)
    {
      this.selectedNode = base.SelectedNode;
      base.OnHandleDestroyed(e);
    }

    public void SetPlusIcon(TreeNode node, bool visible)
    {
      if (visible)
      {
        if (node.Nodes.Count == 0)
        {
          TreeNode placeholder = node.Nodes.Add(string.Empty);
          placeholder.Tag = PlaceholderTag;
        }
      }
      else
      {
        RemovePlaceholder(node);
      }
    }

    protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
    {
      RemovePlaceholder(e.Node);

      base.OnBeforeExpand(e);
    }

    private static void RemovePlaceholder(TreeNode node)
    {
      if (node.Nodes.Count > 0 && node.Nodes[0].Tag == PlaceholderTag)
      {
        node.Nodes.RemoveAt(0);
      }
    }
  }
}

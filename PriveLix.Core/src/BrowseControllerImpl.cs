/*
 * Fills a repository tree in a browse dialog lazily from an IBrowseModel. BeforeLoaded connects
 * and stores the path to open, and OnLoaded adds the repository root and walks that path one
 * component at a time. OnBeforeExpand fetches a node's directories the first time it is opened,
 * and GetSelectedUrl turns the selected node back into a URL. Each node carries a NodeData in its
 * Tag with its path relative to the root and whether its children were fetched. Canceled
 * operations close the dialog; other errors are shown in a message box.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using PriveLix.VS.Interface;
using PriveLix.Utils;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PriveLix.Core
{
    public class BrowseControllerImpl
    {
        /// <summary>
        /// RelativePath uses '/' separators and is empty for the root node.
        /// </summary>
        private class NodeData
        {
            public String RelativePath;
            public bool AreChildrenFetched;
        }

        /// <summary>
        /// Sorts with Win32.StrCmpLogical, which sets the order in which DoExpand adds child names.
        /// </summary>
        private class NaturalComparer : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                return Win32.StrCmpLogical(x, y);
            }
        }

        private readonly IBrowseModel model;
        private readonly IBrowseDialog dialog;
        /// <summary>
        /// Set from the model's Connect result in BeforeLoaded and walked by OnLoaded as the path
        /// to open below the root.
        /// </summary>
        private String pathToExpand;

        public BrowseControllerImpl(IBrowseModel model, IBrowseDialog dialog)
        {
            this.model = model;
            this.dialog = dialog;
        }

        public Boolean BeforeLoaded(String initialUrl)
        {
            try
            {
                pathToExpand = model.Connect(initialUrl);
                return true;
            }
            catch(Exception ex)
            {
                // A canceled connection returns false so the caller skips the dialog; any other
                // error is rethrown.
                if (PriveLix.Utils.ExceptionMessageRetriever.IsCanceledError(ex))
                {
                    return false;
                }
                throw;
            }
        }

        public void OnLoaded()
        {
            // Declared outside the try so that even after an error the deepest node reached is
            // still selected.
            IBrowseDialogNode nodeWithMask = null;

            try
            {
                String rootUrl = model.GetRepositoryRootUrl();

                IBrowseDialogNode curNode = dialog.AddRoot(rootUrl);

                NodeData data = GetNodeData(curNode);
                // The root's empty path lets JoinRelativePaths give its children their bare names.
                data.RelativePath = "";
                data.AreChildrenFetched = false;

                // The plus sign is shown before children are known; DoExpand clears it when the
                // folder turns out empty.
                curNode.SetPlusIcon(true);

                nodeWithMask = curNode;
                // For "trunk/src" the root is listed and "trunk" found among its children, then
                // trunk is listed and "src" found; each listed node is expanded on the way.
                foreach (String component in SplitRelativePath(pathToExpand))
                {
                    String[] children;
                    try
                    {
                        String parentRelativePath = GetNodeData(nodeWithMask).RelativePath;
                        children = model.GetDirectories(parentRelativePath);
                    }
                    catch (ForbiddenException)
                    {
                        // When listing is forbidden, the wanted component becomes the only child
                        // so the walk can still go deeper.
                        children = new String[] {component};
                    }
                   
                    IBrowseDialogNode nextNode = DoExpand(nodeWithMask, children, component);
                    nodeWithMask.Expand();
                    // The walk stops when a component is not among the children, leaving the last
                    // node found selected.
                    if (nextNode == null)
                    {
                        break;
                    }
                    nodeWithMask = nextNode;
                }
            }
            catch(Exception ex)
            {
                if(PriveLix.Utils.ExceptionMessageRetriever.IsCanceledError(ex))
                {
                    dialog.CancelDialog();
                }
                else
                {
                    dialog.ShowErrorMessageBox(ExceptionMessageRetriever.GetMessage(ex));
                }
            }
            
            if(nodeWithMask != null)
            {
                nodeWithMask.Select();
            }
        }

        public void OnBeforeExpand(IBrowseDialogNode node)
        {
            try
            {
                NodeData data = GetNodeData(node);
                // Children are fetched once per node; nodes already expanded by DoExpand,
                // including those on OnLoaded's walk, are not listed again.
                if(!data.AreChildrenFetched)
                {
                    String[] children = model.GetDirectories(data.RelativePath);
                    DoExpand(node, children, null);
                }
            }
            catch(Exception ex)
            {
                if(PriveLix.Utils.ExceptionMessageRetriever.IsCanceledError(ex))
                {
                    dialog.CancelDialog();
                }
                else
                {
                    dialog.ShowErrorMessageBox(ExceptionMessageRetriever.GetMessage(ex));   
                }
            }
        }

        public String GetSelectedUrl()
        {
            NodeData data = GetNodeData(dialog.SelectedNode);
            String rootUrl = model.GetRepositoryRootUrl();
            // With root R, a relative path "trunk/src" gives R/trunk/src, while the root node
            // gives R alone.
            return data.RelativePath == "" ? rootUrl : rootUrl + "/" + data.RelativePath;
        }

        private static IEnumerable<String> SplitRelativePath(String path)
        {
            // Empty components are dropped, so leading, trailing or doubled slashes and an empty
            // path add no steps.
            return path.Split(new Char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static String JoinRelativePaths(String relativePath, String component)
        {
            return relativePath == "" ? component : relativePath + '/' + component;
        }

        private static NodeData GetNodeData(IBrowseDialogNode node)
        {
            // The Tag is created on first access, so every node read through here has a NodeData.
            if (node.Tag == null)
            {
                node.Tag = new NodeData();
            }
            return (NodeData)node.Tag;
        }

        private static IBrowseDialogNode DoExpand(IBrowseDialogNode node, String[] children, String childToFind)
        {
            IBrowseDialogNode foundNode = null;

            NodeData data = GetNodeData(node);

            // A copy is sorted, leaving the caller's array unchanged.
            List<String> list = new List<String>(children);
            list.Sort(new NaturalComparer());

            foreach (String componentStr in list)
            {
                IBrowseDialogNode childNode = node.AddChild(componentStr);
                NodeData childData = GetNodeData(childNode);
                childData.RelativePath = JoinRelativePaths(data.RelativePath, componentStr);
                childData.AreChildrenFetched = false;

                childNode.SetPlusIcon(true);
                // A null childToFind means no lookup; otherwise the name must match exactly, with
                // case.
                if (childToFind != null && componentStr == childToFind)
                {
                    foundNode = childNode;
                }
            }
            // Marking the node fetched stops OnBeforeExpand from adding the same children again.
            data.AreChildrenFetched = true;

            // The node keeps its plus icon only if the listing had at least one child.
            node.SetPlusIcon(children.Length > 0);
            
            return foundNode;
        }
    }
}

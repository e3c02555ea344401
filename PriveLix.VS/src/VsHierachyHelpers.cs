/*
 * Reads a Visual Studio project's item tree through IVsHierarchy properties. Every traversal
 * starts at an item's FirstChild and follows NextSibling until VSITEMID_NIL, recursing into each
 * child. On top of that walk it gathers item nodes for removal events, collects member file paths,
 * and assembles a ProjectInfo that also carries source-control special files fetched through
 * IVsSccProject2. The remaining helpers classify a hierarchy, for example whether it belongs to
 * the solution or is the miscellaneous-files project, and convert raw property values into item
 * ids.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.VSIP;
using PriveLix.VS.Interface;

namespace PriveLix.VS
{
    public static class VsHierachyHelpers
    {
        /// <summary>
        /// Appends, in depth-first pre-order, the parent item followed by all its descendants; the
        /// list is not cleared first, so repeated calls accumulate.
        /// </summary>
        public static void GetProjectTreeInfo(List<RemoveItemsEventArgs.Node> result, IVsHierarchy hierarchy, uint parent)
        {
            RemoveItemsEventArgs.Node parentItem = GetProjectItemInfo(hierarchy, parent);
            // Items with no document moniker are left out of the list, but their children are
            // still visited.
            if (parentItem.Path != null)
            {
                result.Add(parentItem);
            }

            GetProjectSubtreeInfo(result, hierarchy, parent);
        }

        private static void GetProjectSubtreeInfo(List<RemoveItemsEventArgs.Node> result, IVsHierarchy hierarchy, uint parent)
        {
            // A failed or empty property read yields VSITEMID_NIL, which ends the sibling loop
            // instead of throwing, so a partly broken hierarchy gives a partial list.
            for (uint childId = SafelyGetItemIdProperty(hierarchy, parent, __VSHPROPID.VSHPROPID_FirstChild);
                childId != VSConstants.VSITEMID_NIL;
                childId = SafelyGetItemIdProperty(hierarchy, childId, __VSHPROPID.VSHPROPID_NextSibling))
            {
                RemoveItemsEventArgs.Node childItem = GetProjectItemInfo(hierarchy, childId);
                if (childItem.Path != null)
                {
                    result.Add(childItem);
                }

                GetProjectSubtreeInfo(result, hierarchy, childId);
            }
        }

        /// <summary>
        /// Visits every item under the root, depth first, reading only the child and sibling links.
        /// </summary>
        public static void WalkProjectTree(IVsHierarchy hierarchy)
        {
            WalkProjectSubtree(hierarchy, VSConstants.VSITEMID_ROOT);
        }

        private static void WalkProjectSubtree(IVsHierarchy hierarchy, uint parent)
        {
            for (uint childId = SafelyGetItemIdProperty(hierarchy, parent, __VSHPROPID.VSHPROPID_FirstChild);
                childId != VSConstants.VSITEMID_NIL;
                childId = SafelyGetItemIdProperty(hierarchy, childId, __VSHPROPID.VSHPROPID_NextSibling))
            {
                WalkProjectSubtree(hierarchy, childId);
            }
        }

        /// <summary>
        /// Collects moniker paths of items that IsProjectMember accepts, starting with the children
        /// of parent. Recursion happens for every child, so member files inside an excluded folder
        /// are still collected.
        /// </summary>
        private static void GetProjectFiles(List<string> files, IVsHierarchy hierarchy, uint parent)
        {
            for (uint childId = SafelyGetItemIdProperty(hierarchy, parent, __VSHPROPID.VSHPROPID_FirstChild);
                childId != VSConstants.VSITEMID_NIL;
                childId = SafelyGetItemIdProperty(hierarchy, childId, __VSHPROPID.VSHPROPID_NextSibling))
            {
                if (IsProjectMember(hierarchy, childId))
                {
                    string path = GetProjectItemFile(hierarchy, childId);
                    if (path != null)
                    {
                        files.Add(path);
                    }
                }

                GetProjectFiles(files, hierarchy, childId);
            }
        }

        /// <summary>
        /// Turns any failure into VSITEMID_NIL: a thrown exception becomes E_FAIL, and a non-S_OK
        /// result or a null value also returns NIL.
        /// </summary>
        private static uint SafelyGetItemIdProperty(IVsHierarchy hierarchy, uint itemId, __VSHPROPID propid)
        {
            object value = null;

            int hr;
            try
            {
                hr = hierarchy.GetProperty(itemId, (int)propid, out value);
            }
            catch
            {
                hr = VSConstants.E_FAIL;
            }

            if (hr != VSConstants.S_OK)
            {
                return VSConstants.VSITEMID_NIL;
            }

            if (value == null)
            {
                return VSConstants.VSITEMID_NIL;
            }

            // Only non-null values reach the conversion, which still throws for types other than
            // int, uint or IntPtr.
            return CastItemId(value);
        }

        public static Guid GetProjectTypeGuid(IVsHierarchy hierarchy)
        {
            Guid result;
            hierarchy.GetGuidProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_TypeGuid,
                out result);
            return result;
        }

        /// <summary>
        /// Always fills Available and TypeGUID; the file name, files and special files are filled
        /// only when the hierarchy is an IVsProject.
        /// </summary>
        public static ProjectInfo GetProjectInfo(IVsHierarchy hierarchy)
        {
            ProjectInfo projectInfo = new ProjectInfo();

            projectInfo.Available = IsProjectAvailable(hierarchy);
            projectInfo.TypeGUID = GetProjectTypeGuid(hierarchy);

            if (projectInfo.Available)
            {
                string projectPath = GetProjectItemFile(hierarchy, VSConstants.VSITEMID_ROOT);
                // When Utils.IsNonFileMoniker judges the root moniker not to be a file path, the
                // project directory is stored instead; a missing moniker leaves ProjectFileName
                // null.
                if (!string.IsNullOrEmpty(projectPath) && Utils.IsNonFileMoniker(projectPath))
                {
                    projectInfo.ProjectFileName = GetProjectDir(hierarchy);
                }
                else
                {
                    projectInfo.ProjectFileName = projectPath;
                }

                List<string> files = new List<string>();
                // Walks from the root, so every member file in the project ends up in Files in
                // depth-first order.
                GetProjectFiles(files, hierarchy, VSConstants.VSITEMID_ROOT);
                projectInfo.Files = files.ToArray();

                IVsProject project = TryCastToVsProject(hierarchy);
                // SccSpecialFiles is set only when the project also implements IVsSccProject2;
                // otherwise it keeps its default.
                IVsSccProject2 sccProject2 = project as IVsSccProject2;
                if (sccProject2 != null)
                {
                    projectInfo.SccSpecialFiles = GetSccSpecialFiles(sccProject2, VSConstants.VSITEMID_ROOT).ToArray();
                }
            }

            return projectInfo;
        }

        private static string GetProjectItemFile(IVsHierarchy hierarchy, uint itemId)
        {
            // CastToVsProject throws InvalidCastException when the hierarchy is not an IVsProject;
            // a failed GetMkDocument or an empty moniker gives null.
            IVsProject project = CastToVsProject(hierarchy);
            string filePath;
            int hr = project.GetMkDocument(itemId, out filePath);

            if (NativeMethods.Succeeded(hr) && !string.IsNullOrEmpty(filePath))
            {
                return filePath;
            }
            return null;
        }

        #region tests and casts

        /// <summary>
        /// Item ids may arrive boxed as int, uint or IntPtr. Casting through int keeps the bit
        /// pattern, so an int of -2 becomes 4294967294.
        /// </summary>
        public static uint CastItemId(object raw)
        {
            if (raw is int)
            {
                return (uint)(int)raw;
            }

            if (raw is UInt32)
            {
                return (uint)raw;
            }

            if (raw is IntPtr)
            {
                return (uint)(int)(IntPtr)raw;
            }

            throw new Exception(string.Format("Invalid ID type: {0}", raw.GetType().FullName));
        }

        private static RemoveItemsEventArgs.Node GetProjectItemInfo(IVsHierarchy hierarchy, uint itemId)
        {
            // NOTE: GetProjectItemFile can return non-existing paths for project items
            // which are "linked" to somewhere outside, for example ../Common/foo.txt

            string path = GetProjectItemFile(hierarchy, itemId);
            // The result combines the moniker, the membership and whether the path names an
            // existing directory; a null path is never checked against the disk and counts as not
            // a directory.
            bool isInProject = IsProjectMember(hierarchy, itemId);
            bool isPathDirectory = false;
            if (path != null)
            {
                isPathDirectory = System.IO.Directory.Exists(path);
            }
            return new RemoveItemsEventArgs.Node(path, isPathDirectory, isInProject);
        }

        /// <summary>
        /// An item counts as a member unless VSHPROPID_IsNonMemberItem reads true; a failed read or
        /// a null value keeps it a member.
        /// </summary>
        private static bool IsProjectMember(IVsHierarchy hierarchy, uint itemId)
        {
            object isNonMemberItem;
            int hr = hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_IsNonMemberItem, out isNonMemberItem);
            bool isProjectMember = true;
            if (hr == VSConstants.S_OK && isNonMemberItem != null)
            {
                isProjectMember = !(bool)isNonMemberItem;
            }

            // A member can still be excluded: a hidden physical folder captioned exactly
            // Generated___Files is treated as outside the project.
            if (isProjectMember)
            {
                object isHiddenItem;
                hr = hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_IsHiddenItem, out isHiddenItem);
                if (hr == VSConstants.S_OK && isHiddenItem != null && (bool)isHiddenItem)
                {
                    object caption;
                    hr = hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_Caption, out caption);
                    Guid itemTypeGuid;
                    hr = hierarchy.GetGuidProperty(itemId, (int)__VSHPROPID.VSHPROPID_TypeGuid, out itemTypeGuid);
                    if (itemTypeGuid == NativeMethods.GUID_ItemType_PhysicalFolder && caption != null && (string)caption == "Generated___Files")
                        isProjectMember = false;
                }
            }

            return isProjectMember;
        }

        /// <summary>
        /// Null in gives null out, but a non-null hierarchy that is not an IVsProject throws,
        /// unlike TryCastToVsProject, which returns null in both cases.
        /// </summary>
        public static IVsProject CastToVsProject(IVsHierarchy hierarchy)
        {
            if (hierarchy == null)
            {
                return null;
            }

            IVsProject result = TryCastToVsProject(hierarchy);
            if (result == null)
            {
                throw new InvalidCastException();
            }

            return result;
        }

        public static IVsProject TryCastToVsProject(IVsHierarchy hierarchy)
        {
            if (hierarchy == null)
            {
                return null;
            }

            IVsProject result = hierarchy as IVsProject;
            if (result != null)
            {
                return result;
            }

            return null;
        }

        public static bool IsProjectInSolution(IVsHierarchy hierarchy, IVsSolution solution)
        {
            // The project is in the solution if it has a valid project reference and
            // its unique name is not null or empty and if it not a Script Documents Project)

            string projRef;
            // Checks run in order and stop at the first failure; a name made only of whitespace
            // counts as empty because it is trimmed before the length test.
            int hr = solution.GetProjrefOfProject(hierarchy, out projRef);
            if (hr != VSConstants.S_OK)
            {
                return false;
            }

            string projUniqueName;
            hr = solution.GetUniqueNameOfProject(hierarchy, out projUniqueName);
            if (hr != VSConstants.S_OK)
            {
                return false;
            }

            if (projUniqueName == null || projUniqueName.Trim().Length == 0)
            {
                return false;
            }

            if (IsScriptDocumentsProject(hierarchy))
            {
                return false;
            }

            return true;
        }

        public static bool IsScriptDocumentsProject(IVsHierarchy hierarchy)
        {
            // The guid is of a ScriptDocumentsProject
            Guid scriptProjectGuid = new Guid("ee771d92-d541-4447-a1a6-cbbb6151561a");
            Guid currentGuid = GetProjectTypeGuid(hierarchy);

            return (scriptProjectGuid == currentGuid);
        }

        /// <summary>
        /// Compares the unique name exactly, and case-sensitively, with &lt;MiscFiles&gt;; a failed
        /// lookup returns false.
        /// </summary>
        public static bool IsMiscFilesProject(IVsHierarchy hierarchy, IVsSolution solution)
        {
            string projUniqueName;
            int hr = solution.GetUniqueNameOfProject(hierarchy, out projUniqueName);
            if (hr != VSConstants.S_OK)
            {
                return false;
            }

            if (projUniqueName == "<MiscFiles>")
            {
                return true;
            }
            return false;
        }

        public static bool IsLinkFile(IVsHierarchy hierarchy, uint itemId)
        {
            object isLinkFile;
            int hr = hierarchy.GetProperty(
                    itemId,
                    (Int32)__VSHPROPID2.VSHPROPID_IsLinkFile,
                    out isLinkFile);

            // True only when the read succeeds, returns a value, and that value is true; anything
            // else counts as not linked.
            return ((hr == VSConstants.S_OK) && (isLinkFile != null) && ((bool)isLinkFile));
        }

        public static string GetProjectDir(IVsHierarchy hierarchy)
        {
            object projectDir;
            int hr = hierarchy.GetProperty(
                    VSConstants.VSITEMID_ROOT,
                    (int)__VSHPROPID.VSHPROPID_ProjectDir,
                    out projectDir);

            // A failed read or a null value gives null, which GetProjectInfo then stores as the
            // file name.
            if ((hr == VSConstants.S_OK) && (projectDir != null))
            {
                return (string)projectDir;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Available means only that the hierarchy implements IVsProject; no file or load state is
        /// checked.
        /// </summary>
        public static bool IsProjectAvailable(IVsHierarchy hierarchy)
        {
            IVsProject project = VsHierachyHelpers.TryCastToVsProject(hierarchy);
            if (project == null)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Scc special files

        /// <summary>
        /// Works in two stages. GetSccFiles lists the item's source-control files with a flag word
        /// for each, and every file whose flags include SFF_HasSpecialFiles is then asked for its
        /// own special files, which are merged into one list.
        /// </summary>
        private static List<string> GetSccSpecialFiles(IVsSccProject2 sccProject, uint itemId)
        {
            CALPOLESTR[] list1 = new CALPOLESTR[1];
            CADWORD[] list2 = new CADWORD[1];

            int hr = sccProject.GetSccFiles(itemId, list1, list2);
            // A failed call returns before the try, so nothing is freed on this path.
            if (NativeMethods.Failed(hr))
            {
                return new List<string>();
            }

            try
            {
                List<int> flags = OleInteropUtils.OleFlagsToNativeFlags(list2[0]);
                // With no flags, no file can carry SFF_HasSpecialFiles, so an empty list is
                // returned; the finally block still frees both arrays.
                if (flags.Count == 0)
                {
                    return new List<string>();
                }

                List<string> files = OleInteropUtils.OleStringsToNativeStrings(list1[0]);
                List<string> nodeFiles = new List<string>();
                for (int index = 0; index < files.Count; index++)
                {
                    if ((flags[index] & (int)tagVsSccFilesFlags.SFF_HasSpecialFiles) != 0)
                    {
                        nodeFiles.AddRange(GetSccSpecialFilesForNode(sccProject, itemId, files[index]));
                    }
                }

                return nodeFiles;
            }
            finally
            {
                // Runs on every path out of the try, including exceptions and the early empty
                // return, and releases the task memory the project allocated.
                OleInteropUtils.FreeOleStrings(list1[0]);
                OleInteropUtils.FreeOleFlags(list2[0]);
            }
        }

        /// <summary>
        /// Only the file names are returned; the flags array is not converted but is still freed.
        /// </summary>
        private static List<string> GetSccSpecialFilesForNode(IVsSccProject2 sccProject, uint itemId, string nodeSccFile)
        {
            CALPOLESTR[] list1 = new CALPOLESTR[1];
            CADWORD[] list2 = new CADWORD[1];

            int hr = sccProject.GetSccSpecialFiles(itemId, nodeSccFile, list1, list2);
            if (NativeMethods.Failed(hr))
            {
                return new List<string>();
            }

            try
            {
                // The strings are copied into managed memory before the finally block frees the
                // native ones.
                return OleInteropUtils.OleStringsToNativeStrings(list1[0]);
            }
            finally
            {
                OleInteropUtils.FreeOleStrings(list1[0]);
                OleInteropUtils.FreeOleFlags(list2[0]);
            }
        }

        #endregion
    }
}

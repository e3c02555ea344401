using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using PriveLix.VS.Interface;

namespace PriveLix.VS.Interop
{
    /// <summary>
    /// What the package asks of the extender (InteropAssembly hands out its Instance).
    /// </summary>
    public interface IVisualStudioExtender
    {
        void AttachAll(IntPtr serviceProvider, IntPtr callback);
        void DetachAll();
        int AdviseHierarchyEvents(IntPtr hierarchy, bool isSolution);
        void UnadviseHierarchyEvents(IntPtr hierarchy, bool isSolution);
        void ClearSolutionCaches();
        void InvalidateStatusOnFileChanges(string[] paths);
        void InvalidateAllStatus();
    }

    /// <summary>
    /// The item status manager that InteropAssembly.CreateItemStatusManagerWrapper builds.
    /// </summary>
    public interface IItemStatusManagerWrapper
    {
    }

    /// <summary>
    /// Joins the solution's hierarchies to PriveLix: it keeps the callback the package attaches and
    /// the hierarchies whose events are advised, and refreshes their source-control glyphs from the
    /// callback's statuses when statuses change.
    /// </summary>
    public sealed class VisualStudioExtender : IVisualStudioExtender
    {
        private const int E_HIERARCHY_NOT_INTERCEPTED = -2147220991;

        private static readonly VisualStudioExtender instance = new VisualStudioExtender();

        private readonly List<IVsSccProject2> projects = new List<IVsSccProject2>();
        private object serviceProvider;
        private INativeExtenderCallback callback;
        private object solution;

        public static VisualStudioExtender Instance
        {
            get { return instance; }
        }

        public void AttachAll(IntPtr serviceProvider, IntPtr callback)
        {
            this.serviceProvider = Marshal.GetObjectForIUnknown(serviceProvider);
            this.callback = (INativeExtenderCallback)Marshal.GetObjectForIUnknown(callback);
        }

        public void DetachAll()
        {
            ClearSolutionCaches();
            this.callback = null;
            this.serviceProvider = null;
        }

        /// <summary>
        /// Keeps the hierarchy; a project that cannot take source-control glyphs (no IVsSccProject2)
        /// is not intercepted.
        /// </summary>
        public int AdviseHierarchyEvents(IntPtr hierarchy, bool isSolution)
        {
            object hierarchyObject = Marshal.GetObjectForIUnknown(hierarchy);
            if (isSolution)
            {
                this.solution = hierarchyObject;
                return VSConstants.S_OK;
            }

            IVsSccProject2 project = hierarchyObject as IVsSccProject2;
            if (project == null || !(hierarchyObject is IVsHierarchy))
                return E_HIERARCHY_NOT_INTERCEPTED;

            if (!projects.Contains(project))
                projects.Add(project);
            return VSConstants.S_OK;
        }

        public void UnadviseHierarchyEvents(IntPtr hierarchy, bool isSolution)
        {
            object hierarchyObject = Marshal.GetObjectForIUnknown(hierarchy);
            if (isSolution)
            {
                if (this.solution == hierarchyObject)
                    this.solution = null;
                return;
            }

            if (hierarchyObject is IVsSccProject2 project)
                projects.Remove(project);
        }

        public void ClearSolutionCaches()
        {
            projects.Clear();
            this.solution = null;
        }

        /// <summary>
        /// Gives the items of the changed paths the glyphs the callback now reports; a path whose
        /// status the callback does not override (-1) keeps the glyph the project shows.
        /// </summary>
        public void InvalidateStatusOnFileChanges(string[] paths)
        {
            if (callback == null)
                return;

            foreach (IVsSccProject2 project in projects.ToArray())
            {
                List<uint> itemIds = new List<uint>();
                List<VsStateIcon> glyphs = new List<VsStateIcon>();
                foreach (string path in paths)
                {
                    if (((IVsHierarchy)project).ParseCanonicalName(path, out uint itemId) != VSConstants.S_OK)
                        continue;

                    callback.GetPathStatus(path, out int status);
                    if (status < 0)
                        continue;

                    itemIds.Add(itemId);
                    glyphs.Add((VsStateIcon)status);
                }

                if (itemIds.Count > 0)
                    project.SccGlyphChanged(itemIds.Count, itemIds.ToArray(), glyphs.ToArray(), new uint[itemIds.Count]);
            }
        }

        /// <summary>
        /// Makes every project ask for all its glyphs again.
        /// </summary>
        public void InvalidateAllStatus()
        {
            foreach (IVsSccProject2 project in projects.ToArray())
                project.SccGlyphChanged(0, null, null, null);
        }
    }
}

/*
 * Finds which project owns a moniker index, given each project's first moniker index.
 */
using System;

namespace PriveLix.VS
{
    public class ProjectMonikerMapper
    {
        private readonly int cProjects;
        private readonly Int32[] rgFirstIndices;

        public ProjectMonikerMapper(int cProjects, Int32[] rgFirstIndices)
        {
            this.cProjects = cProjects;
            this.rgFirstIndices = rgFirstIndices;
        }

        /// <summary>
        /// Keeps the last project whose first index is at or below nMk. With first indices {0, 3,
        /// 5}, nMk 4 gives 1, and an nMk below every entry gives -1.
        /// </summary>
        public int GetProjectForMoniker(int nMk)
        {
            var nProject = -1;
            for (var i = 0; i < this.cProjects; i++)
            {
                if (nMk >= this.rgFirstIndices[i])
                {
                    nProject = i;
                }
            }

            return nProject;
        }
    }
}

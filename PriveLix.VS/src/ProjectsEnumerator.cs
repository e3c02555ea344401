/*
 * Walks the projects of a solution one IVsHierarchy at a time through the shell's project
 * enumerator. The object is both the sequence and its enumerator, so a second foreach continues
 * where the first one stopped unless Reset is called.
 */
using System;
using System.Collections;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.VSIP;

namespace PriveLix.VS
{
    public class ProjectsEnumerator : IEnumerable, IEnumerator
    {
        private readonly IEnumHierarchies projects;
        private readonly IVsHierarchy[] current = new IVsHierarchy[1];

        public ProjectsEnumerator(IVsSolution solution)
            : this(solution, __VSENUMPROJFLAGS.EPF_ALLPROJECTS)
        {
        }

        public ProjectsEnumerator(IVsSolution solution, __VSENUMPROJFLAGS flags)
        {
            Guid guid = Guid.Empty;
            int hr = solution.GetProjectEnum((uint) flags, ref guid, out projects);
            NativeMethods.ThrowOnFailure(hr);
        }

        public IEnumerator GetEnumerator()
        {
            return this;
        }

        public void Reset()
        {
            projects.Reset();
        }

        public object Current
        {
            get { return current[0]; }
        }

        public bool MoveNext()
        {
            uint celtFetched;
            int hr = projects.Next(1, current, out celtFetched);
            // Any HRESULT other than S_OK ends enumeration without throwing; Current keeps the
            // last fetched hierarchy and is null before the first call.
            return (hr == NativeMethods.S_OK) && (celtFetched == 1);
        }
    }
}

/*
 * Enumerates the hidden regions of a text session within the given range, one region per MoveNext,
 * and is its own enumerable.
 */
using System.Collections;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.VSIP;

namespace PriveLix.VS
{
    public class HiddenRegionsEnumerator : IEnumerable, IEnumerator
    {
        private readonly IVsEnumHiddenRegions enumHiddenRegions;
        private IVsHiddenRegion current;

        public HiddenRegionsEnumerator(IVsHiddenTextSession session, TextSpan[] range)
        {
            uint findFlags = 0x4;
            int hr = session.EnumHiddenRegions(findFlags, System.IntPtr.Zero, range, out enumHiddenRegions);
            NativeMethods.ThrowOnFailure(hr);
        }

        public IEnumerator GetEnumerator()
        {
            return this;
        }

        public bool MoveNext()
        {
            IVsHiddenRegion[] regions = new IVsHiddenRegion[1];
            uint fetched;
            int hr = enumHiddenRegions.Next(1, regions, out fetched);
            // Failure codes throw, while the end of the list ends enumeration through the fetched
            // count.
            NativeMethods.ThrowOnFailure(hr);
            if (fetched != 1)
                return false;
            // Current keeps the last region after enumeration ends and is null before the first
            // successful MoveNext.
            current = regions[0];
            return true;
        }

        public void Reset()
        {
            int hr = enumHiddenRegions.Reset();
            NativeMethods.ThrowOnFailure(hr);
        }

        public object Current
        {
            get { return current; }
        }
    }
}

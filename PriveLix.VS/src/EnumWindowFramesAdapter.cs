/*
 * Plugs a COM IEnumWindowFrames enumerator into the AbstractComEnumAdapter base by forwarding
 * Next, Reset and Clone unchanged, HRESULTs included.
 */
using Microsoft.VisualStudio.Shell.Interop;


namespace PriveLix.VS
{
    internal sealed class EnumWindowFramesAdapter : AbstractComEnumAdapter<IVsWindowFrame, IEnumWindowFrames>
    {
        public EnumWindowFramesAdapter(IEnumWindowFrames enumWindowFrames)
            : base(enumWindowFrames)
        {
        }

        protected override int ComEnumNext(IEnumWindowFrames comEnum, uint celt, IVsWindowFrame[] rgelt, out uint fetched)
        {
            // fetched reports how many of the celt requested frames were written into rgelt.
            return comEnum.Next(celt, rgelt, out fetched);
        }

        protected override int ComEnumReset(IEnumWindowFrames comEnum)
        {
            return comEnum.Reset();
        }

        protected override int ComEnumClone(IEnumWindowFrames comEnum, out IEnumWindowFrames comEnumClone)
        {
            return comEnum.Clone(out comEnumClone);
        }
    }
}

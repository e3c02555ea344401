/*
 * Wraps an IEnumHierarchies COM enumerator so the shared AbstractComEnumAdapter base can enumerate
 * IVsHierarchy items. Each of the three overrides passes Next, Reset or Clone straight to the
 * wrapped enumerator and returns its HRESULT unchanged, so success and failure codes reach the
 * base exactly as COM reported them.
 */
namespace PriveLix.VS
{   
    using Microsoft.VisualStudio.Shell.Interop;

    public sealed class EnumHierarchiesAdapter : AbstractComEnumAdapter<IVsHierarchy, IEnumHierarchies>
    {        
        public EnumHierarchiesAdapter(IEnumHierarchies projects)
            : base(projects)
        {                        
        }
        
        protected override int ComEnumNext(IEnumHierarchies comEnum, uint celt, IVsHierarchy[] rgelt, out uint fetched)
        {
            return comEnum.Next(celt, rgelt, out fetched);
        }

        protected override int ComEnumReset(IEnumHierarchies comEnum)
        {
            return comEnum.Reset();
        }

        protected override int ComEnumClone(IEnumHierarchies comEnum, out IEnumHierarchies comEnumClone)
        {
            return comEnum.Clone(out comEnumClone);
        }        
    }    
}

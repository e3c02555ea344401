using System.Collections;

namespace ManagedSVN
{
    /// <summary>
    /// Compares the tokens (lines) of the two texts given to Diff.GetDiff: equal tokens must
    /// compare as 0 and have equal hash codes.
    /// </summary>
    public interface IDiffTokenComparer : IComparer, IEqualityComparer
    {
    }
}

using System.Collections.Generic;

namespace PriveLix.Utils.DiffEngine
{
    /// <summary>
    /// Tells Diff.GetDiff which tokens are equal; equal tokens get the same id.
    /// </summary>
    public interface IDiffTokenComparer<T> : IEqualityComparer<T>
    {
    }
}

using System.Collections;

namespace PriveLix.Utils
{
    /// <summary>
    /// Walks a list from its last item to its first.
    /// </summary>
    public class ReverseIterator : IEnumerable
    {
        private readonly IList list;

        public ReverseIterator(IList list)
        {
            this.list = list;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = list.Count - 1; i >= 0; i--)
                yield return list[i];
        }
    }
}

using System.Collections;
using System.Collections.Generic;
using Microsoft.VisualStudio;

namespace PriveLix.VS
{
    /// <summary>
    /// Enumerates a COM enumerator (IEnumXxx) one element at a time; each enumeration works on a
    /// clone of it, reset to the start, so the sequence can be walked more than once.
    /// </summary>
    public abstract class AbstractComEnumAdapter<T, TComEnum> : IEnumerable<T>
    {
        private readonly TComEnum comEnum;

        protected AbstractComEnumAdapter(TComEnum comEnum)
        {
            this.comEnum = comEnum;
        }

        public IEnumerator<T> GetEnumerator()
        {
            ErrorHandler.ThrowOnFailure(ComEnumClone(comEnum, out TComEnum clone));
            ErrorHandler.ThrowOnFailure(ComEnumReset(clone));

            T[] element = new T[1];
            while (ComEnumNext(clone, 1, element, out uint fetched) == VSConstants.S_OK && fetched == 1)
                yield return element[0];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected abstract int ComEnumNext(TComEnum comEnum, uint celt, T[] rgelt, out uint fetched);

        protected abstract int ComEnumReset(TComEnum comEnum);

        protected abstract int ComEnumClone(TComEnum comEnum, out TComEnum comEnumClone);
    }
}

using System;
using System.Collections.ObjectModel;

namespace PriveLix.Utils
{
    /// <summary>
    /// A list that owns its items: an item removed from it (Remove, RemoveAt, Clear) is disposed.
    /// </summary>
    public class DisposableList<T> : Collection<T> where T : IDisposable
    {
        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            item.Dispose();
        }

        protected override void ClearItems()
        {
            var items = new T[Count];
            CopyTo(items, 0);
            base.ClearItems();
            foreach (var item in items)
                item.Dispose();
        }
    }
}

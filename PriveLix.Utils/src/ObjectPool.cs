using System;
using System.Collections.Generic;

namespace PriveLix.Utils
{
    /// <summary>
    /// Creates and destroys the objects of an ObjectPool: Close ends an object in a clean state,
    /// Terminate one whose state is unknown.
    /// </summary>
    public interface IObjectPoolTraits<T>
    {
        T Create();

        void Close(T obj);

        void Terminate(T obj);
    }

    /// <summary>
    /// Keeps objects for reuse. Acquire hands one out; its handle's Release gives it back to the pool,
    /// and a handle disposed without Release terminates it. At most ObjectsLimit objects wait in the
    /// pool, and an object is used at most ReuseLimit times; the others are closed.
    /// </summary>
    public class ObjectPool<T>
    {
        private readonly IObjectPoolTraits<T> traits;
        private readonly Stack<ObjectPoolHandle<T>> idle = new Stack<ObjectPoolHandle<T>>();
        private bool active = true;

        public ObjectPool(IObjectPoolTraits<T> traits)
        {
            this.traits = traits;
            ObjectsLimit = int.MaxValue;
            ReuseLimit = int.MaxValue;
        }

        public int ObjectsLimit { get; set; }

        public int ReuseLimit { get; set; }

        public ObjectPoolHandle<T> Acquire()
        {
            lock (idle)
            {
                if (idle.Count > 0)
                {
                    var pooled = idle.Pop();
                    return new ObjectPoolHandle<T>(this, pooled.Obj, pooled.UseCount + 1);
                }
            }

            return new ObjectPoolHandle<T>(this, traits.Create(), 1);
        }

        /// <summary>
        /// Closes the objects in the pool; objects released later are closed too.
        /// </summary>
        public void Deactivate()
        {
            ObjectPoolHandle<T>[] closing;
            lock (idle)
            {
                active = false;
                closing = idle.ToArray();
                idle.Clear();
            }

            foreach (var handle in closing)
                Close(handle.Obj);
        }

        internal void Return(ObjectPoolHandle<T> handle)
        {
            lock (idle)
            {
                if (active && idle.Count < ObjectsLimit && handle.UseCount < ReuseLimit)
                {
                    idle.Push(handle);
                    return;
                }
            }

            Close(handle.Obj);
        }

        internal void Terminate(T obj)
        {
            traits.Terminate(obj);
        }

        private void Close(T obj)
        {
            try
            {
                traits.Close(obj);
            }
            catch (Exception)
            {
                traits.Terminate(obj);
            }
        }
    }

    public sealed class ObjectPoolHandle<T> : IDisposable
    {
        private ObjectPool<T> pool;

        internal ObjectPoolHandle(ObjectPool<T> pool, T obj, int useCount)
        {
            this.pool = pool;
            Obj = obj;
            UseCount = useCount;
        }

        public T Obj { get; }

        internal int UseCount { get; }

        /// <summary>
        /// Gives the object back to the pool: the caller has left it in a clean state.
        /// </summary>
        public void Release()
        {
            var owner = pool;
            pool = null;
            if (owner != null)
                owner.Return(this);
        }

        /// <summary>
        /// Terminates the object unless it was released.
        /// </summary>
        public void Dispose()
        {
            var owner = pool;
            pool = null;
            if (owner != null)
                owner.Terminate(Obj);
        }
    }
}

using System;

namespace PriveLix.VS
{
    /// <summary>
    /// An event subscription; Unsubscribe (or Dispose) ends it.
    /// </summary>
    public interface ISubscription : IDisposable
    {
        void Unsubscribe();
    }
}

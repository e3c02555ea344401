using System;
using ManagedSVN;
using PriveLix.Common.Filesystem;

namespace PriveLix.Core
{
    public interface IBackup : IDisposable
    {
        void Restore();        
    }
 }

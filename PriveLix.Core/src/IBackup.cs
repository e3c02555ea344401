/*
 * Declares a disposable object with a single Restore operation.
 */
using System;
using ManagedSVN;

namespace PriveLix.Core
{
    public interface IBackup : IDisposable
    {
        void Restore();        
    }
 }

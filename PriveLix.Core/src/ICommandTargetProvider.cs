using System;
using ManagedSVN;

namespace PriveLix.Core
{
    public enum TargetKind
    {
        File,
        Folder
    }

    public delegate void ProcessMessageDelegate(IMessage message);

    public delegate bool IsApplicableForTargetPredicate(Target target);
    
    /// <summary>
    /// Delegate that represents a delegate for locking files.
    /// </summary>
    /// <param name="fileNames">The files to lock.</param>
    /// <returns>True if operation completed successfully.</returns>
    public delegate bool TryToLockHandler(params string[] fileNames);

    public interface ICommandTargetProvider
    {
        /// <summary>
        /// Gets the targets for current command.
        /// </summary>
        /// <returns>An array of 'Target'-s</returns>
        Target[] GetTargets();
    }
}

/*
 * Declares text conflict lookup and resolution for a path, plus a binary file check.
 */
using System;
using ManagedSVN;

namespace PriveLix.Core
{
    public interface IInternalMergeModel
    {
        TextConflictInformation GetTextConflictInformation(string path);
        void ResolveTextConflict(string nodePath, string mergedPath);

        bool IsFileBinary(String path);
    }
}

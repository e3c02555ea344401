/*
 * Declares the actions taken for file operations. Query methods take nodes paired with a result
 * and return a bool. After and Remove methods take plain nodes or pairs. AfterProjectAdded takes
 * the project's file lists and type Guid.
 */
using PriveLix.VS.Interface;
using System;
using ManagedSVN;

namespace PriveLix.Core
{
    public interface IFileOperationsExecutor
    {
        bool QueryRemove(params NodeWithResult[] nodePairs);
        void Remove(params Node[] nodes);
        bool QueryCopy(params NodePairWithResult[] nodePairs);
        void AfterCopy(params NodePair[] nodePair);
        bool QueryRename(params NodePairWithResult[] nodePairs);
        void AfterRename(params NodePair[] nodePair);        
        void AfterAdd(params Node[] nodes);
        bool QueryAdd(params NodeWithResult[] nodes);
        void AfterProjectAdded(string projectFileName, string[] projectFiles, string[] sccSpecialFiles, Guid projectType);
        void SetWorkingCopyRoot(string wcroot);
    }
}

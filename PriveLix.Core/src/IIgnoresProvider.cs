/*
 * Declares three ignore lists: one per project type, one for the solution directory and one
 * global.
 */
using System;

namespace PriveLix.Core
{
    public interface IIgnoresProvider
    {
        string[] GetProjectIgnores(Guid projectType);
        string[] GetSolutionDirectoryIgnores();
        string[] GetGlobalIgnores();
    }
}

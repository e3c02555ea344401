/*
 * Mutable record of a project file, its type GUID, its member file paths and its special file
 * names, with an availability flag that defaults to true.
 */
using System;

namespace PriveLix.VS.Interface
{
    public class ProjectInfo
    {
        public string ProjectFileName;
        public Guid TypeGUID;
        public string[] Files; // Absolute path
        public string[] SccSpecialFiles; // Just names of files. Absolute paths
        public bool Available = true;
        public ProjectInfo()
        {
            Files = new string[] { };
            SccSpecialFiles = new string[] { };
        }

        public ProjectInfo( string projectFileName, Guid typeGuid, params string[] files )
        {
            ProjectFileName = projectFileName;
            TypeGUID = typeGuid;
            // The params array is kept as given, so Files is an empty array, not null, when no
            // file arguments are passed.
            Files = files;
            SccSpecialFiles = new string[] {};
        }
    }
}

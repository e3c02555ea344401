using System;
using System.IO;
using System.Reflection;

namespace PriveLix.Utils
{
    public static class AssemblyUtils
    {
        /// <summary>
        /// The folder the assembly was loaded from (its code base, not a shadow copy).
        /// </summary>
        public static string GetAssemblyBaseDirectory(Assembly assembly)
        {
            return Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath);
        }
    }
}

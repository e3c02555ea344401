/*
 * Locates and loads the architecture-specific interop assembly beside the executing assembly, once
 * per process. The static Lazy uses the default thread-safe mode, so concurrent callers share one
 * load; if loading throws, that exception is cached and rethrown on every later GetInteropAssembly
 * call.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using PriveLix.Utils;

namespace PriveLix.VS
{
    public class InteropAssemblyLoader
    {
        private static readonly Lazy<InteropAssembly> interopAssembly = new Lazy<InteropAssembly>(LoadInteropAssembly);

        private static InteropAssembly LoadInteropAssembly()
        {
            var ourAssemblyDirectory = AssemblyUtils.GetAssemblyBaseDirectory(Assembly.GetExecutingAssembly());
            string interopAssemblyPath;
            // Only x64 and Arm64 map to a subfolder, x64 or ARM64 respectively; any other process
            // architecture, such as x86, throws.
            switch (RuntimeInformation.ProcessArchitecture)
            {
                case Architecture.X64:
                    interopAssemblyPath = Path.Combine(ourAssemblyDirectory, "x64", "PriveLix.VS.Interop.dll");
                    break;
                case Architecture.Arm64:
                    interopAssemblyPath = Path.Combine(ourAssemblyDirectory, "ARM64", "PriveLix.VS.Interop.dll");
                    break;
                default: throw new Exception($"Cannot load the interop assembly for an unsupported platform architecture ('{RuntimeInformation.ProcessArchitecture}').");
            }

            var assembly = Assembly.LoadFrom(interopAssemblyPath);
            return new InteropAssembly(assembly);
        }

        public static InteropAssembly GetInteropAssembly()
        {
            return interopAssembly.Value;
        }
    }
}

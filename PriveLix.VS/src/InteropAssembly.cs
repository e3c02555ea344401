/*
 * Wraps an assembly loaded at run time and reaches its types only by name, through reflection.
 * Each method looks up its type with throwOnError false, turns a missing type or member into an
 * exception that names the type, and returns the created or fetched object cast to an interface
 * that this code does reference.
 */
using System;
using System.Reflection;
using PriveLix.VS.Interface;
using PriveLix.VS.Interop;

namespace PriveLix.VS
{
    public class InteropAssembly
    {
        private readonly Assembly assembly;

        public InteropAssembly(
            Assembly assembly)
        {
            this.assembly = assembly;
        }

        public IItemStatusManagerWrapper CreateItemStatusManagerWrapper(
            INativeExtenderMock extender,
            IntPtr pSolution)
        {
            Type itemStatusManagerType = this.assembly.GetType(ITEM_STATUS_MANAGER_TYPENAME, false);
            if (itemStatusManagerType == null)
            {
                throw new Exception($"Interop failure: Cannot get the '{ITEM_STATUS_MANAGER_TYPENAME}' type from the assembly.");
            }

            // The constructor is looked up by the runtime type of extender and by IntPtr, so
            // extender must be non-null, and its concrete type decides which public constructor is
            // selected.
            ConstructorInfo itemStatusManagerConstructor = itemStatusManagerType.GetConstructor(new[]
            {
                extender.GetType(),
                pSolution.GetType()
            });

            if (itemStatusManagerConstructor == null)
            {
                throw new Exception($"Interop failure: Cannot construct the '{ITEM_STATUS_MANAGER_TYPENAME}' object.");
            }

            return (IItemStatusManagerWrapper)itemStatusManagerConstructor.Invoke(new object[] {
                extender,
                pSolution });
        }

        private const string ITEM_STATUS_MANAGER_TYPENAME = "PriveLix.VS.Interop.ItemStatusManagerWrapper";

        public IVisualStudioExtender GetVisualStudioExtender()
        {
            Type visualStudioExtenderType = this.assembly.GetType(VISUALSTUDIO_EXTENDER_TYPENAME, false);
            if (visualStudioExtenderType == null)
            {
                throw new Exception($"Interop failure: Cannot get the '{VISUALSTUDIO_EXTENDER_TYPENAME}' type from the assembly.");
            }

            // Only a public static property named Instance is accepted; its value is read with a
            // null target, and a null value is returned as null.
            PropertyInfo instanceProperty = visualStudioExtenderType.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static);
            if (instanceProperty == null)
            {
                throw new Exception($"Interop failure: Cannot get instance of the '{VISUALSTUDIO_EXTENDER_TYPENAME}' type.");
            }

            return (IVisualStudioExtender)instanceProperty.GetValue(null);
        }

        private const string VISUALSTUDIO_EXTENDER_TYPENAME = "PriveLix.VS.Interop.VisualStudioExtender";
    }
}

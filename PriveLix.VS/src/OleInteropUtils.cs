/*
 * Copies OLE counted arrays into managed lists and releases their task-allocator memory.
 * Conversion must happen before freeing, because it reads the pointers that freeing releases.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;

namespace PriveLix.VS
{
    public static class OleInteropUtils
    {
        public static List<string> OleStringsToNativeStrings(CALPOLESTR strings)
        {
            // Check http://msdn.microsoft.com/en-us/library/ms220937.aspx for CALPOLESTR details.
            List<string> result = new List<string>((int)strings.cElems);
            for (int index = 0; index < strings.cElems; ++index)
            {
                // Each element is a pointer-sized slot, so element 2 sits 16 bytes past pElems in
                // a 64-bit process and 8 bytes past it in a 32-bit one.
                IntPtr pointer = Marshal.ReadIntPtr(strings.pElems, index * IntPtr.Size);
                result.Add(Marshal.PtrToStringAuto(pointer));
            }
            return result;
        }

        public static List<int> OleFlagsToNativeFlags(CADWORD flags)
        {
            // Check http://msdn.microsoft.com/en-us/library/ms221251.aspx for CADWORD details.
            List<int> result = new List<int>((int)flags.cElems);
            for (int i = 0; i < flags.cElems; ++i)
            {
                // DWORD elements are 4 bytes, so element 3 is read at offset 12.
                result.Add(Marshal.ReadInt32(flags.pElems, i * sizeof(int)));
            }
            return result;
        }

        public static void FreeOleStrings(CALPOLESTR strings)
        {
            for (int i = 0; i < strings.cElems; i++)
            {
                IntPtr pointer = Marshal.ReadIntPtr(strings.pElems, i * IntPtr.Size);
                // Every string is freed before the array holding their pointers, since the loop
                // reads those pointers from that array.
                Marshal.FreeCoTaskMem(pointer);
            }

            // With zero elements the loop never runs and the array is not freed.
            if (strings.cElems > 0 && strings.pElems != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(strings.pElems);
            }
        }

        public static void FreeOleFlags(CADWORD flags)
        {
            if (flags.cElems > 0 && flags.pElems != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(flags.pElems);
            }
        }
    }
}

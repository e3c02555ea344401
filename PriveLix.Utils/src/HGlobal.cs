/*
 * Owns one unmanaged block from Marshal.AllocHGlobal and frees it on Dispose or before a new
 * Alloc. Transfer hands ownership to a new instance and leaves this one empty, so only the new
 * instance frees the block.
 */
using System;
using System.Runtime.InteropServices;

namespace PriveLix.Utils
{
    public sealed class HGlobal : IDisposable
    {
        private IntPtr hglobal;

        /// <summary>
        /// Takes ownership of the pointer, which must be one that Marshal.FreeHGlobal can free.
        /// </summary>
        public HGlobal(IntPtr hglobal)
        {
            this.hglobal = hglobal;
        }

        public HGlobal()
            : this(IntPtr.Zero)
        {
        }

        public void Alloc(int size)
        {
            // The old contents are not kept.
            if (hglobal != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(hglobal);
                hglobal = IntPtr.Zero;
            }

            hglobal = Marshal.AllocHGlobal(size);
        }

        public IntPtr Value
        {
            get { return hglobal; }
        }

        public IntPtr Offset(int offset)
        {
            return IntPtr.Add(Value, offset);
        }

        public HGlobal Transfer()
        {
            var result = new HGlobal(hglobal);
            hglobal = IntPtr.Zero;
            return result;
        }

        public void Dispose()
        {
            if (hglobal != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(hglobal);
                hglobal = IntPtr.Zero;
            }
        }
    }
}

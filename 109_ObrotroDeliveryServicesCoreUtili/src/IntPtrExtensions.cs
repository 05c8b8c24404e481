/*
 * Moves an unmanaged pointer by byte offsets and reads the element of a given struct type at an
 * index.
 */
using System;
using System.Runtime.InteropServices;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    public static class IntPtrExtensions
    {
        public static IntPtr Increment(this IntPtr ptr, int cbSize)
        {
            // Uses 64-bit arithmetic for the sum.
            return new IntPtr(ptr.ToInt64() + cbSize);
        }

        public static IntPtr Increment<T>(this IntPtr ptr)
        {
            return ptr.Increment(Marshal.SizeOf(typeof(T)));
        }

        public static T ElementAt<T>(this IntPtr ptr, int index)
        {
            int size = Marshal.SizeOf(typeof(T));
            // Byte offset is element size times index, e.g. an 8-byte T at index 3 lies 24 bytes
            // in.
            var offset = size * index;
            IntPtr newPtr = ptr.Increment(offset);

            // Copies the unmanaged bytes at that address into a new managed value of type T.
            return (T)Marshal.PtrToStructure(newPtr, typeof(T));
        }
    }
}

/*
 * COM import of the native assembly name interface, used to read, format and compare the parts of
 * an assembly identity. Every method keeps PreserveSig and returns a raw HRESULT int. The
 * declaration order must match the native vtable.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Obrotro.DeliveryServices.Framework.Install
{
    /// <summary>
    /// COM interface to wrap native code to manage installation of an assembly into the CG
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("CD193BC0-B4BC-11d2-9833-00C04FC31D2E")]
    interface IAssemblyName
    {
        [PreserveSig]
        int SetProperty(Int32 PropertyId, IntPtr pvProperty, Int32 cbProperty);

        /// <summary>
        /// On input, pcbProperty holds the buffer size in bytes; on return, it holds the size of
        /// the property.
        /// </summary>
        [PreserveSig]
        int GetProperty(Int32 PropertyId, IntPtr pvProperty, ref Int32 pcbProperty);

        [PreserveSig]
        int Finalize();

        /// <summary>
        /// pccDisplayName carries the StringBuilder capacity in and the needed length out;
        /// displayFlags takes AssemblyNameDisplayFlags bits.
        /// </summary>
        [PreserveSig]
        int GetDisplayName(StringBuilder pDisplayName, ref int pccDisplayName, int displayFlags);

        /// <summary>
        /// A placeholder that keeps later methods in their vtable slots.
        /// </summary>
        [PreserveSig]
        int Reserved(ref Guid guid, Object obj1, Object obj2, String string1, Int64 llFlags, IntPtr pvReserved, Int32 cbReserved, out IntPtr ppv);

        [PreserveSig]
        int GetName(ref Int32 pccBuffer,StringBuilder pwzName);

        /// <summary>
        /// The version comes back as two 32-bit halves.
        /// </summary>
        [PreserveSig]
        int GetVersion(out Int32 versionHi, out Int32 versionLow);

        [PreserveSig]
        int IsEqual(IAssemblyName pAsmName, Int32 cmpFlags);

        [PreserveSig]
        int Clone(out IAssemblyName pAsmName);
    }
}

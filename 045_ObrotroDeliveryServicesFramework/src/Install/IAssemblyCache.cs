/*
 * COM import of the native assembly cache interface, derived from IUnknown and bound by its
 * interface GUID. Every method keeps PreserveSig, so callers get the raw HRESULT as an int and
 * must check it themselves, because no exception is thrown.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Obrotro.DeliveryServices.Framework.Install
{
    /// <summary>
    /// COM interface that wraps native code to a) install an assembly, and
    /// b) uninstall a reference to an assembly
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("e707dcde-d1cd-11d2-bab9-00c04f8eceae")]
    interface IAssemblyCache
    {
        /// <summary>
        /// The disposition comes back through the out parameter along with the HRESULT.
        /// </summary>
        [PreserveSig]
        int UninstallAssembly(int flags,
            [MarshalAs(UnmanagedType.LPWStr)]string assemblyName,
            InstallReference refData,
            out AssemblyCacheUninstallDisposition disposition);

        [PreserveSig]
        int QueryAssemblyInfo(int flags,
            [MarshalAs(UnmanagedType.LPWStr)]string assemblyName,
            ref AssemblyInfo assemblyInfo);

        /// <summary>
        /// COM binds by vtable position, so the Reserved placeholders and the order of all methods
        /// must stay as declared.
        /// </summary>
        [PreserveSig]
        int Reserved(int flags, IntPtr pvReserved, out Object ppAsmItem, [MarshalAs(UnmanagedType.LPWStr)] String assemblyName);

        [PreserveSig]
        int Reserved(out Object ppAsmScavenger);

        [PreserveSig]
        int InstallAssembly(int flags, [MarshalAs(UnmanagedType.LPWStr)] String assemblyFilePath, InstallReference refData);
    }
}

using System;
using System.Runtime.InteropServices;

namespace Obrotro.DeliveryServices.Framework.Install
{
    /// <summary>
    /// Class that loads an InstallReferenceEnumeration for an assembly.
    /// </summary>
    public class AssemblyCacheInstallReferenceEnum
    {
        private IInstallReferenceEnum refEnum;

        /// <summary>
        /// Construct an AssemblyCacheInstallReferenceEnum given an assembly name.
        /// </summary>
        /// <param name="assemblyName">Full assembly name string.</param>
        public AssemblyCacheInstallReferenceEnum(string assemblyName)
        {
            IAssemblyName aName = null;
            int hr = 0;

            // The name is parsed as a display name, so the full name returned by
            // AssemblyCacheEnum.GetNextAssembly can be passed straight in.
            hr = Utils.CreateAssemblyNameObject(out aName, assemblyName, CreateAssemblyNameObjectFlags.CANOF_PARSE_DISPLAY_NAME, IntPtr.Zero);

            if (hr >= 0)
            {
                hr = Utils.CreateInstallReferenceEnum(out refEnum, aName, 0, IntPtr.Zero);
            }

            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }

        }
        /// <summary>
        /// Gets the next reference from the installation references enumerator.
        /// </summary>
        /// <returns>Returns an instance of InstallReference.</returns>
        public InstallReference GetNextReference()
        {
            IInstallReferenceItem refItem = null;

            int hr = refEnum.GetNextInstallReferenceItem(out refItem, 0, IntPtr.Zero);
            // This HRESULT is treated as the end of the list and returns null instead of throwing.
            // No end flag is kept, so each later call queries the enumerator again.
            if (hr == unchecked((int)0x80070103))
            {
                return null;
            }
            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }

            IntPtr pRefData;
            InstallReference installReference = new InstallReference(Guid.Empty, string.Empty, string.Empty);

            hr = refItem.GetReference(out pRefData, 0, IntPtr.Zero);

            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }

            // The (IntPtr, object) overload fills the existing instance, which must therefore be a
            // class with a formatted layout. The empty values set above are replaced by the
            // unmanaged data.
            Marshal.PtrToStructure(pRefData, installReference);

            return installReference;
        }
    }
}

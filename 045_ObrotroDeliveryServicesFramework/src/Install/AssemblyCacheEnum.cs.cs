using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Obrotro.DeliveryServices.Framework.Install
{
    /// <summary>
    /// Class that loads an AssemblyEnum given an assembly name.
    /// </summary>
    [ComVisible(false)]
    public class AssemblyCacheEnum
    {
        /// <summary>
        /// Wraps one Fusion enumerator over the GAC. This class offers no way to restart it, so
        /// listing the assemblies again needs a new instance.
        /// </summary>
        private IAssemblyEnum m_AssemblyEnum;
        private bool done;
        /// <summary>
        /// Construct an AssemblyCacheEnum given a partial assembly name.
        /// </summary>
        /// <param name="assemblyName">Name of the assembly.</param>
        public AssemblyCacheEnum(string assemblyName)
        {
            IAssemblyName aName = null;
            int hr = 0;

            // A null name leaves aName null, so no name object is parsed and the enumerator is
            // created without a name filter.
            if (assemblyName != null)
            {
                hr = Utils.CreateAssemblyNameObject(out aName, assemblyName, CreateAssemblyNameObjectFlags.CANOF_PARSE_DISPLAY_NAME, IntPtr.Zero);
            }

            // The enumerator is only created when parsing succeeded. A failure from either call
            // reaches the single throw below.
            if (hr >= 0)
            {
                hr = Utils.CreateAssemblyEnum(out m_AssemblyEnum, IntPtr.Zero, aName, AssemblyCacheFlags.GAC, IntPtr.Zero);
            }

            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
        }
        
        /// <summary>
        /// Gets the next assembly in the GAC.
        /// </summary>
        /// <returns>Full assembly descriptive string.</returns>
        public string GetNextAssembly()
        {
            int hr = 0;
            IAssemblyName assemblyName = null;

            // Once the enumerator has reported its end, later calls return null without calling
            // into COM again.
            if (done)
            {
                return null;
            }

            hr = m_AssemblyEnum.GetNextAssembly(IntPtr.Zero, out assemblyName, 0);
            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }

            if (assemblyName != null)
            {
                return GetFullName(assemblyName);
            }
            done = true;
            return null;
        }

        /// <summary>
        /// Convert an IAssemblyName COM reference to a display string.
        /// </summary>
        /// <param name="fusionAsmName">Assembly name reference.</param>
        /// <returns>Assembly name display string.</returns>
        private string GetFullName(IAssemblyName fusionAsmName)
        {
            // bufLength is passed as the builder's capacity, so both are 1024 characters and must
            // change together.
            StringBuilder resultBuilder = new StringBuilder(1024);
            int bufLength = 1024;

            int hr = fusionAsmName.GetDisplayName(resultBuilder, ref bufLength, 167);

            if (hr < 0)
            {
                Marshal.ThrowExceptionForHR(hr);
            }
            return resultBuilder.ToString();
        }
    }
}

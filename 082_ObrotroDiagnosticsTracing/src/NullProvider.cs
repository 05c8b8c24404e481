/*
 * Implements the trace provider interfaces with methods that do nothing, so code can hold a
 * provider and trace without checking whether tracing exists. The only state is a module name and
 * GUID, fixed at construction. A null name becomes the empty string, and a missing GUID is derived
 * from that name with Rfc4122.GenerateGuidFromName.
 */
using System;
using System.Runtime.CompilerServices;

namespace Obrotro.Diagnostics.Tracing
{
    [Serializable]
    public class NullProvider : ITraceProvider, ITraceProviderInfo
    {
        public NullProvider()
        {
            ModuleName = "";
            ModuleGuid = Rfc4122.GenerateGuidFromName(ModuleName).ToString();
        }

        public NullProvider(string moduleName)
        {
            ModuleName = moduleName ?? "";
            ModuleGuid = Rfc4122.GenerateGuidFromName(ModuleName).ToString();
        }

        public NullProvider(string moduleName, string moduleGuid)
        {
            ModuleName = moduleName ?? "";
            // A null GUID falls back to one derived from the name, while an empty string is kept
            // as given.
            ModuleGuid = moduleGuid ?? Rfc4122.GenerateGuidFromName(ModuleName).ToString();
        }

        /// <summary>
        /// The setters are private, so both values stay as the constructor left them.
        /// </summary>
        public string ModuleName { get; private set; }
        public string ModuleGuid { get; private set; }

        /// <summary>
        /// Arguments are ignored and nothing is formatted, so a malformed format string or null
        /// args raise no error here.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string message)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string format, params object[] args)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string message)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string format, params object[] args)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string message)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string format, params object[] args)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string message)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string format, params object[] args)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit([System.Runtime.CompilerServices.CallerMemberName] string message = "")
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit(string format, params object[] args)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string message)
        {
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string format, params object[] args)
        {
        }
    }
}

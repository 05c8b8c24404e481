/*
 * Tracing contract with a plain-message and a format-with-arguments overload for each level, plus
 * ModuleName and ModuleGuid inherited from ITraceProviderInfo.
 */
using System.Runtime.CompilerServices;

namespace Obrotro.Diagnostics.Tracing
{
    // tracing interface 
    public interface ITraceProvider : ITraceProviderInfo
    {
        void TraceVerbose(string message);
        void TraceVerbose(string format, params object[] args);
        void TraceInformation(string message);
        void TraceInformation(string format, params object[] args);
        void TraceWarning(string message);
        void TraceWarning(string format, params object[] args);
        void TraceError(string message);
        void TraceError(string format, params object[] args);
        /// <summary>
        /// When the argument is omitted, CallerMemberName fills message with the calling member's
        /// name.
        /// </summary>
        void TraceEntryExit([CallerMemberName] string message = "");
        void TraceEntryExit(string format, params object[] args);
        void TracePerformance(string message);
        void TracePerformance(string format, params object[] args);
    }
}

/*
 * Sends trace messages to an attached debugger through Debugger.Log, each formatted as "[module]
 * [category] message". Create reuses a listener already registered under the given name, or builds
 * a new one and initializes it with no configuration values. The category helpers format their
 * arguments and go through Write. ListenerWrite is the path taken when the object acts as a
 * listener, and it first initializes the listener. Exceptions raised inside either write are
 * discarded.
 */
using System.Configuration.Install;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security;

namespace Obrotro.Diagnostics.Tracing
{
    public class OutputDebugStringProvider : CtxTraceListener, ITraceProvider, ITraceProviderInfo
    {
        public OutputDebugStringProvider()
        {
        }

        public OutputDebugStringProvider(string name)
            : base(name)
        {
        }

        /// <summary>
        /// The cached lookup is shared by name, so a name already registered for a different
        /// listener type makes this cast throw InvalidCastException. A new provider gets a settings
        /// callback that answers null for every key.
        /// </summary>
        public static OutputDebugStringProvider Create(string name)
        {
            CtxTraceListener cachedInstance;
            if (CtxTraceListener.LookupInstance(name, out cachedInstance))
            {
                return (OutputDebugStringProvider)cachedInstance;
            }
            else
            {
                var provider = new OutputDebugStringProvider(name);
                provider.InitializeProvider((context, key) => null, false);
                return provider;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string message)
        {
            Write(TraceCategory.Verbose, message);
        }

        /// <summary>
        /// The format overloads call string.Format with a null provider, so the current culture
        /// applies. A bad format string throws here, before Write's try block is reached.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string format, params object[] args)
        {
            Write(TraceCategory.Verbose, string.Format(null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string message)
        {
            Write(TraceCategory.Information, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string format, params object[] args)
        {
            Write(TraceCategory.Information, string.Format(null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string message)
        {
            Write(TraceCategory.Warning, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string format, params object[] args)
        {
            Write(TraceCategory.Warning, string.Format(null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string message)
        {
            Write(TraceCategory.Error, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string format, params object[] args)
        {
            Write(TraceCategory.Error, string.Format(null, format, args));
        }

        /// <summary>
        /// With no argument, CallerMemberName fills in the calling member's name, so a bare
        /// TraceEntryExit() inside Start logs "Start".
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit([System.Runtime.CompilerServices.CallerMemberName]string message = "")
        {
            Write(TraceCategory.EntryExit, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit(string format, params object[] args)
        {
            Write(TraceCategory.EntryExit, string.Format(null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string message)
        {
            Write(TraceCategory.Performance, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string format, params object[] args)
        {
            Write(TraceCategory.Performance, string.Format(null, format, args));
        }

        /// <summary>
        /// The eventCache and source arguments are not used. The line carries this provider's
        /// module name.
        /// </summary>
        public override void ListenerWrite(TraceEventCache eventCache, string source, TraceCategory traceCategory, string message)
        {
            try
            {
                InitializeListenerIfNeeded();
                // For example, module "Diagnostics.Tracing.System" with the Error category and
                // message "x" produces "[Diagnostics.Tracing.System] [Error] x" followed by a
                // newline.
                Debugger.Log(0, null, "[" + this.m_moduleName + "] [" + traceCategory.Name + "] " + message + "\n");
            }
            catch
            {

            }
        }

        /// <summary>
        /// Unlike ListenerWrite, this does not call InitializeListenerIfNeeded. It uses
        /// m_moduleName as it currently stands.
        /// </summary>
        public void Write(TraceCategory traceCategory, string message)
        {
            try
            {
                Debugger.Log(0, null, "[" + this.m_moduleName + "] [" + traceCategory.Name + "] " + message + "\n");
            }
            catch
            {

            }
        }
    }
}

/*
 * Sends each trace call straight to the inherited Write, with a fixed category flag and a level
 * from LogInstanceSeverities. The format-and-args overloads build the text with string.Format
 * before calling Write. Create builds and initializes an instance for a module name and GUID, then
 * hands it to ReplaceInstance. The dynamic CdfLogSink2 constructor emitted by LogInstanceProvider
 * calls Create, so a replaced LogInstance sink ends up writing through this class.
 */
using System;
using System.Runtime.CompilerServices;

namespace Obrotro.Diagnostics.Tracing
{
    internal class LogInstanceCdfProvider : CdfProvider, ITraceProvider, ITraceProviderInfo
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string message)
        {
            // Category flags here are Error 1, Information 2, EntryExit 8, Performance 16, Warning
            // 64 and Verbose 1024, the same values LogInstanceProvider passes for the matching
            // methods.
            this.Write(1024, LogInstanceSeverities.Verbose, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string format, params object[] args)
        {
            // A null format provider makes string.Format use the current culture. Formatting
            // happens before Write, so a malformed format string throws FormatException here
            // rather than inside Write.
            this.Write(1024, LogInstanceSeverities.Verbose, string.Format(null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string message)
        {
            this.Write(2, LogInstanceSeverities.Information, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string format, params object[] args)
        {
            this.Write(2, LogInstanceSeverities.Information, string.Format(null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string message)
        {
            this.Write(64, LogInstanceSeverities.Warning, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string format, params object[] args)
        {
            this.Write(64, LogInstanceSeverities.Warning, string.Format(null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string message)
        {
            this.Write(1, LogInstanceSeverities.Error, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string format, params object[] args)
        {
            this.Write(1, LogInstanceSeverities.Error, string.Format(null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit([System.Runtime.CompilerServices.CallerMemberName] string message = "")
        {
            this.Write(8, LogInstanceSeverities.EntryExit, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit(string format, params object[] args)
        {
            this.Write(8, LogInstanceSeverities.EntryExit, string.Format(null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string message)
        {
            this.Write(16, LogInstanceSeverities.Performance, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string format, params object[] args)
        {
            this.Write(16, LogInstanceSeverities.Performance, string.Format(null, format, args));
        }

        public LogInstanceCdfProvider(string name)
            : base(name)
        {
        }

        public static LogInstanceCdfProvider Create(string name, string moduleGuid)
        {
            var provider = new LogInstanceCdfProvider(name);
            // The setting getter answers only the ModuleGuidAttribute key, compared ignoring case,
            // with the given GUID, and returns null for any other key. False is passed as
            // isListener.
            provider.InitializeProvider(
                (SettingGetterContext obj, string key) =>
                {
                    return ModuleGuidAttribute.Equals(key, StringComparison.OrdinalIgnoreCase) ? moduleGuid : null;
                },
                false);

            // The provider reaches ReplaceInstance only after InitializeProvider has run, and that
            // same instance is returned to the caller.
            ReplaceInstance(provider);

            return provider;
        }
    }
}

using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// Keeps the trace records that the modules' filters leave out in a ring buffer, while the
    /// "Diagnostics.Tracing.InMemory" module is being captured (CdfAutoLog enables it in its
    /// ".InMemoryTracing" session). Which categories are kept follows that module's filter.
    /// </summary>
    public static class InMemoryTracing
    {
        internal const string ModuleName = "Diagnostics.Tracing.InMemory";

        internal const int s_bufferSize = 1024;

        internal static readonly InMemoryTracingBuffer s_buffer = new InMemoryTracingBuffer(s_bufferSize);

        internal static volatile bool s_isOn;

        internal static volatile bool s_isOnWithEntryExit;

        internal static volatile bool s_isOnWithPerformance;

        private static ITraceProvider s_provider;

        /// <summary>
        /// The Terminal Services session of this process.
        /// </summary>
        public static readonly int CurrentSessionId = Process.GetCurrentProcess().SessionId;

        /// <summary>
        /// The module whose capture turns in-memory tracing on and off.
        /// </summary>
        public static readonly TraceModule TraceModule = new TraceModule(typeof(InMemoryTraceModuleInstaller));

        /// <summary>
        /// Called for each provider the factory builds; remembers the in-memory module's own one.
        /// </summary>
        internal static void InitTraceProvider(ITraceProvider provider)
        {
            if (provider != null && string.Equals(provider.ModuleName, ModuleName, StringComparison.OrdinalIgnoreCase))
            {
                s_provider = provider;
            }
        }

        /// <summary>
        /// Called whenever a module's filter changes; only the in-memory module's provider switches
        /// the buffering.
        /// </summary>
        internal static void SetTraceInMemory(ITraceProvider provider, bool isOn)
        {
            if (provider == null || !ReferenceEquals(provider, s_provider))
            {
                return;
            }

            TraceCategoryIds filter = TraceCategoryIds.None;
            if (isOn)
            {
                var listener = provider as CtxTraceListener;
                filter = listener != null ? listener.CategoryFilter : TraceCategoryIds.All;
            }

            s_isOnWithEntryExit = isOn && (filter & TraceCategoryIds.EntryExit) != 0;
            s_isOnWithPerformance = isOn && (filter & TraceCategoryIds.Performance) != 0;
            s_isOn = isOn;
        }
    }

    /// <summary>
    /// The ring of records; Slot is claimed with Interlocked.Increment and wrapped by the buffer size.
    /// </summary>
    internal sealed class InMemoryTracingBuffer
    {
        public readonly InMemoryTracingRecord[] Records;

        public int Slot = -1;

        public InMemoryTracingBuffer(int size)
        {
            Records = new InMemoryTracingRecord[size];
            for (int i = 0; i < size; i++)
            {
                Records[i] = new InMemoryTracingRecord();
            }
        }
    }

    /// <summary>
    /// One buffered trace: the format and arguments are kept unformatted.
    /// </summary>
    public sealed class InMemoryTracingRecord
    {
        public ITraceProviderInfo Provider { get; private set; }
        public TraceCategory Category { get; private set; }
        public string Message { get; private set; }
        public object[] Args { get; private set; }
        public DateTime Timestamp { get; private set; }
        public int ThreadId { get; private set; }
        public int LogicalProcessorNumber { get; private set; }

        internal unsafe void Load(ITraceProviderInfo provider, TraceCategory category, string message, object[] args)
        {
            NativeMethods.PROCESSOR_NUMBER cpu;
            NativeMethods.GetCurrentProcessorNumberEx(&cpu);

            Provider = provider;
            Category = category;
            Message = message;
            Args = args;
            Timestamp = DateTime.Now;
            ThreadId = NativeMethods.GetCurrentThreadId();
            LogicalProcessorNumber = cpu.Number;
        }

        internal static class NativeMethods
        {
            [StructLayout(LayoutKind.Sequential)]
            public struct PROCESSOR_NUMBER
            {
                public ushort Group;
                public byte Number;
                public byte Reserved;
            }

            [DllImport("kernel32.dll")]
            public static extern unsafe void GetCurrentProcessorNumberEx(PROCESSOR_NUMBER* processorNumber);

            [DllImport("kernel32.dll")]
            public static extern int GetCurrentThreadId();
        }
    }
}

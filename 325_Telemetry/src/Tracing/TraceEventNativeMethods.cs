using System;
using System.Runtime.InteropServices;

namespace Telemetry.Tracing
{
    /// <summary>
    /// The native trace-session structures and the memory fill that the tracing classes use.
    /// </summary>
    internal static class TraceEventNativeMethods
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct WNODE_HEADER
        {
            public uint BufferSize;
            public uint ProviderId;
            public ulong HistoricalContext;
            public long TimeStamp;
            public Guid Guid;
            public uint ClientContext;
            public uint Flags;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct EVENT_TRACE_PROPERTIES
        {
            public WNODE_HEADER Wnode;
            public uint BufferSize;
            public uint MinimumBuffers;
            public uint MaximumBuffers;
            public uint MaximumFileSize;
            public uint LogFileMode;
            public uint FlushTimer;
            public uint EnableFlags;
            public int AgeLimit;
            public uint NumberOfBuffers;
            public uint FreeBuffers;
            public uint EventsLost;
            public uint BuffersWritten;
            public uint LogBuffersLost;
            public uint RealTimeBuffersLost;
            public IntPtr LoggerThreadId;
            public uint LogFileNameOffset;
            public uint LoggerNameOffset;
        }

        /// <summary>
        /// Sets length bytes from destination on to fill.
        /// </summary>
        internal static void FillMemory(IntPtr destination, uint length, byte fill)
        {
            for (int i = 0; i < length; i++)
            {
                Marshal.WriteByte(destination, i, fill);
            }
        }
    }
}

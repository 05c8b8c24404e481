/*
 * Keeps an unmanaged copy of an ETW EVENT_TRACE_PROPERTIES structure, followed by space for the
 * log file name and the logger name, and exposes it to native trace calls through NativePointer.
 * Each property setter rebuilds the whole block, so the pointed-to data always reflects the latest
 * values. The block is freed only by Dispose.
 */
using System;
using System.Runtime.InteropServices;

namespace Telemetry.Tracing
{
    public sealed class EventTracePropertiesWrapper : IDisposable
    {
        private TraceEventNativeMethods.EVENT_TRACE_PROPERTIES _wrappedProperties;
        private uint _unmanagedBufferLength;
        private IntPtr _unmanagedBuffer = IntPtr.Zero;
        private uint _maximumFileSize = 100;    // When the file size limit is reach, the circular files will over-write itself
        private string _logFileName = string.Empty;
        private string _loggerName = string.Empty;

        public EventTracePropertiesWrapper()
        {
            UpdateLayout();
        }

        public string LoggerName
        {
            get { return _loggerName; }
            set
            {
                _loggerName = value;
                UpdateLayout();
            }
        }

        public string LogFileName
        {
            get { return _logFileName; }
            set
            {
                _logFileName = value;
                UpdateLayout();
            }
        }

        public uint MaximumFileSizeInMB
        {
            get { return _maximumFileSize; }
            set
            {
                _maximumFileSize = value;
                UpdateLayout();
            }
        }

        public IntPtr NativePointer { get { return _unmanagedBuffer; } }

        private void UpdateLayout()
        {
            var offset = Marshal.SizeOf(typeof(TraceEventNativeMethods.EVENT_TRACE_PROPERTIES));
            // Each name gets 1025 UTF-16 characters, or 2050 bytes. For a structure of S bytes,
            // the log file name starts at S, the logger name at S + 2050, and the block is S +
            // 4100 bytes.
            var logNameOffset = offset + (_logFileName == null ? 2 : 1025 * 2);
            var loggerNameOffset = logNameOffset + (_loggerName == null ? 2 : 1025 * 2);

            EnsureUnmanagedBlock(loggerNameOffset);
            // Zeroing the whole block first leaves a zero character after each copied name, which
            // terminates it.
            ZeroManagedBlock();

            // BufferSize records the size of the whole block, the structure plus both name areas.
            _wrappedProperties.Wnode.BufferSize = _unmanagedBufferLength;
            _wrappedProperties.Wnode.Flags = 0x00020000; // WNODE_FLAG_TRACED_GUID
            _wrappedProperties.Wnode.ClientContext = 1;
            // A new GUID is generated on every rebuild, so changing any property also changes
            // Wnode.Guid.
            _wrappedProperties.Wnode.Guid = Guid.NewGuid();
            _wrappedProperties.LogFileMode = 0x00000002; // EVENT_TRACE_FILE_MODE_CIRCULAR
            _wrappedProperties.MaximumFileSize = _maximumFileSize;
            _wrappedProperties.BufferSize = 32;
            _wrappedProperties.LogFileNameOffset = (uint)offset;
            _wrappedProperties.LoggerNameOffset = (uint)logNameOffset;

            // The structure is written first, and the names are then copied in after it at the
            // offsets it records.
            Marshal.StructureToPtr(_wrappedProperties, _unmanagedBuffer, false);
            Marshal.Copy(_logFileName.ToCharArray(), 0, new IntPtr(_unmanagedBuffer.ToInt64() + offset), _logFileName.Length);
            Marshal.Copy(_loggerName.ToCharArray(), 0, new IntPtr(_unmanagedBuffer.ToInt64() + logNameOffset), _loggerName.Length);
        }

        private void EnsureUnmanagedBlock(int size)
        {
            // Reallocates only when the block must grow. Both names start empty, so while neither
            // is null the size stays constant and the first allocation is reused; freeing
            // IntPtr.Zero on the first call does nothing.
            if (_unmanagedBuffer == IntPtr.Zero || size > _unmanagedBufferLength)
            {
                Marshal.FreeHGlobal(_unmanagedBuffer);
                _unmanagedBuffer = Marshal.AllocHGlobal(size);
                _unmanagedBufferLength = (uint)size;
            }
        }

        private void ZeroManagedBlock()
        {
            TraceEventNativeMethods.FillMemory(_unmanagedBuffer, _unmanagedBufferLength, 0);
        }

        public void Dispose()
        {
            // Clearing the pointer makes a second Dispose do nothing and leaves NativePointer as
            // IntPtr.Zero.
            if (_unmanagedBuffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_unmanagedBuffer);
                _unmanagedBuffer = IntPtr.Zero;
            }
        }
    }
}

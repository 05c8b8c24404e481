namespace Obrotro.Diagnostics.Tracing
{
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.ConstrainedExecution;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;
    using System.Threading;

    /// <summary>
    /// This class contains all the extern references to native methods. It
    /// also contains all the helper structures and constants.
    /// </summary>
    [SuppressUnmanagedCodeSecurity()]
    internal static class NativeMethods
    {
        #region Native Constants

        /// <summary>
        /// All 64 bits are set. This matches the failure value OpenTrace returns in a UInt64.
        /// </summary>
        public const ulong INVALID_HANDLE_VALUE = 0xffffffffffffffff;

        //
        // Session tracing constants.
        //

        public const int MAX_SESSIONS = 64; //  maximum number of system loggers
        /// <summary>
        /// The count is in characters. Doubled for UTF-16, that gives the bytes to reserve after
        /// EVENT_TRACE_PROPERTIES for each name.
        /// </summary>
        public const int MAX_SESSION_NAME_LEN = 1024;
        public const int MAX_LOGFILE_PATH_LEN = 1024;

        //
        // Logfile modes.
        //

        public const uint EVENT_TRACE_FILE_MODE_NONE = 0x0000; // Logfile is sequential
        public const uint EVENT_TRACE_FILE_MODE_SEQUENTIAL = 0x0001; // Logfile is sequential
        public const uint EVENT_TRACE_FILE_MODE_CIRCULAR = 0x0002; // Logfile is circular
        public const uint EVENT_TRACE_FILE_MODE_APPEND = 0x0004; // Logfile is appended
        public const uint EVENT_TRACE_FILE_MODE_NEWFILE = 0x0008; // Log to a new file
        public const uint EVENT_TRACE_FILE_MODE_PREALLOCATE = 0x0020; // Pre-allocate file

        public const uint EVENT_TRACE_NONSTOPPABLE_MODE = 0x0040; // Session cannot be stopped (Autologger only)
        public const uint EVENT_TRACE_SECURE_MODE = 0x0080; // Secure session
        public const uint EVENT_TRACE_REAL_TIME_MODE = 0x0100; // Real time mode on
        public const uint EVENT_TRACE_DELAY_OPEN_FILE_MODE = 0x0200; // Delay opening file
        public const uint EVENT_TRACE_BUFFERING_MODE = 0x0400; // Buffering mode only
        public const uint EVENT_TRACE_PRIVATE_LOGGER_MODE = 0x0800; // Process Private Logger
        public const uint EVENT_TRACE_ADD_HEADER_MODE = 0x1000; // Add a logfile header
        /// <summary>
        /// With this flag, MaximumFileSize is read in kilobytes instead of megabytes.
        /// </summary>
        public const uint EVENT_TRACE_USE_KBYTES_FOR_SIZE = 0x2000; // Use KBytes as file size unit
        public const uint EVENT_TRACE_USE_GLOBAL_SEQUENCE = 0x4000; // Use global sequence no.
        public const uint EVENT_TRACE_USE_LOCAL_SEQUENCE = 0x8000; // Use local sequence no.
        public const uint EVENT_TRACE_RELOG_MODE = 0x00010000; // Relogger
        public const uint EVENT_TRACE_PRIVATE_IN_PROC = 0x00020000; // Private In-Proc Logger.
        public const uint EVENT_TRACE_MODE_RESERVED = 0x00100000; // Reserved bit, used as a temp left for POOL collision. Can be reused.
        public const uint EVENT_TRACE_STOP_ON_HYBRID_SHUTDOWN = 0x00400000; // Used to stop ETW durign hybrid shutdown - logman.exe uses this value.
        public const uint EVENT_TRACE_PERSIST_ON_HYBRID_SHUTDOWN = 0x00800000; // Used to avoid unloading hybrid shutdown logger doring NT kernel logger shutdown - logman.exe uses this value.
        public const uint EVENT_TRACE_USE_PAGED_MEMORY = 0x01000000; // Use pages when allocating memory
        public const uint EVENT_TRACE_SYSTEM_LOGGER_MODE = 0x02000000; // Receive events from SystemTraceProvider
        public const uint EVENT_TRACE_INDEPENDENT_SESSION_MODE = 0x08000000; // Start the logger using an independent session ID
        public const uint EVENT_TRACE_NO_PER_PROCESSOR_BUFFERING = 0x10000000; // Use this when calling TraceSetInformation(... TraceBufferSettings ...) to maintain 4.2 behavior
        public const uint EVENT_TRACE_ADDTO_TRIAGE_DUMP = 0x80000000; // Add ETW buffers to triage dumps

        //
        // EnableTrace constants.This is used by ControlTrace APIs
        //

        public const uint EVENT_TRACE_CONTROL_QUERY = 0;
        /// <summary>
        /// These control codes are passed as ControlTrace's last argument. STOP ends the session
        /// and fills the properties with final counts.
        /// </summary>
        public const uint EVENT_TRACE_CONTROL_STOP = 1;
        public const uint EVENT_TRACE_CONTROL_UPDATE = 2;
        public const uint EVENT_TRACE_CONTROL_FLUSH = 3; // Flushes all the buffers

        //
        // Flags for WNODE_HEADER.FLAGS and trace processing modes
        //

        public const uint WNODE_FLAG_TRACED_GUID = 0x00020000; // denotes a trace
        /// <summary>
        /// With this flag set, OpenTrace delivers events as EVENT_RECORD through EventCallback.
        /// </summary>
        public const uint PROCESS_TRACE_MODE_EVENT_RECORD = 0x10000000;
        public const uint PROCESS_TRACE_MODE_REAL_TIME = 0x00000100;
        public const uint PROCESS_TRACE_MODE_RAW_TIMESTAMP = 0x00001000;

        /// <summary>
        /// This is passed as LocalAlloc's uFlags to get zero-filled memory.
        /// </summary>
        public const uint LMEM_ZEROINIT = 0x0040;

        #endregion

        #region [Native Methods]
        //
        // External function declarations that link directly to the native method signatures
        //

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "QueryAllTraces")]
        public static extern unsafe uint QueryAllTraces
        (
             [In] EVENT_TRACE_PROPERTIES** pProperties, // array of property objects
             [In] Int32 propertyArrayCount, // number of properties objects in array
             [In, Out] ref Int32 sessionCount       // number of filled property objects
        );

        // Extern function declarations that link directly to the native method signatures
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "StartTrace")]
        public static extern unsafe uint StartTrace
        (
             out UInt64 sessionHandle,                   // persisted session handle
             [In] string sessionName,         // name of session
             [In] EVENT_TRACE_PROPERTIES* pProperties // properties of this session
        );

        /// <summary>
        /// This is the older classic provider enable call. enable is nonzero to turn the provider
        /// on and zero to turn it off for the given session.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "EnableTrace")]
        public static extern uint EnableTrace
        (
             [In] UInt32 enable,                       // on or off
             [In] UInt32 enableFlag,                   // enable flags
             [In] UInt32 enableLevel,                  // level of instrumentation
             [In] ref Guid controlGuid,                    // provider control GUID
             [In] UInt64 sessionHandle                    // session handle
        );

        /// <summary>
        /// Properties must point at a buffer laid out as for StartTrace, with Wnode.BufferSize and
        /// the name offsets set. Whether sessionName or the handle selects the session depends on
        /// the caller; the control code is one of the EVENT_TRACE_CONTROL_* values.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "ControlTrace")]
        public static extern unsafe uint ControlTrace
        (
             [In] UInt64 sessionHandle,                    // session handle, could be null
             [In] string sessionName,          // name of session
             [In] EVENT_TRACE_PROPERTIES* pProperties, // in/out buffer
             [In] UInt32 controlCode                   // control code
        );

        /// <summary>
        /// On failure the returned handle is INVALID_HANDLE_VALUE, all 64 bits set, and
        /// SetLastError allows Marshal.GetLastWin32Error to read the cause. Compare with
        /// INVALID_HANDLE_VALUE, not zero.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "OpenTraceW", SetLastError = true)]
        public static extern UInt64 OpenTrace
        (
            [In, Out] ref EVENT_TRACE_LOGFILEW logfile          // ptr to LOGFILE struct for open traces
        );

        /// <summary>
        /// This blocks the calling thread until every handle in the array is closed or its data is
        /// used up, delivering callbacks on that same thread. IntPtr.Zero for both times means no
        /// time bounds.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "ProcessTrace")]
        public static extern uint ProcessTrace
        (
            [In] UInt64[] handleArray,          // array of open trace handles
            [In] uint handleCount,              // count of open trace array
            [In] IntPtr StartTime,                  // start of time interval
            [In] IntPtr EndTime                     // end of time interval
        );

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "CloseTrace")]
        public static extern uint CloseTrace
        (
            [In] UInt64 traceHandle               // handle to close
        );

        /// <summary>
        /// The argument is the WNODE_HEADER passed to a classic provider's control callback. The
        /// handle it returns is only meaningful while that enable notification applies.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetTraceLoggerHandle")]
        [SecurityCritical()]
        public static extern unsafe UInt64 GetTraceLoggerHandle
        (
            WNODE_HEADER* data
        );

        /// <summary>
        /// The flags take LMEM_* values. With LMEM_ZEROINIT the block comes back zeroed, so a
        /// properties buffer starts with all counts and offsets at zero. The size is in bytes.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern CdfProvider.SafeLocalAllocHandle LocalAlloc(
            [In] UInt32 uFlags,
            [In] UIntPtr sizetDwBytes
        );


        /// <summary>
        /// The reliability contract lets this run inside a constrained execution region, which a
        /// SafeHandle release path relies on.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        public static extern IntPtr LocalFree(IntPtr handle);

        /// <summary>
        /// This binds RtlFillMemory under the FillMemory name. length is a byte count and is not
        /// checked against the destination.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlFillMemory")]
        public static extern unsafe void FillMemory(void* destination, uint length, byte fill);

        #endregion

        #region [ EVENT_TRACE Logfile APIs ]

        //
        // The identifier that is used to normalize timestamps
        //

        public struct TRACE_LOGFILE_HEADER
        {
            public uint BufferSize; // Logger buffer size in Kbytes
            public uint Version; // Logger version
            public uint ProviderVersion; // defaults to OS version
            public uint NumberOfProcessors; // Number of Processors
            public Int64 EndTime; // Time when logger stops
            public uint TimerResolution; // assumes timer is constant!!!
            public uint MaximumFileSize; // Maximum logfile size in Mbytes
            public uint LogFileMode; // specify logfile mode
            public uint BuffersWritten; // used to file start of Circular File
            public uint StartBuffers; // Count of buffers written at start.
            public uint PointerSize; // Size of pointer type in bits
            public uint EventsLost; // Events losts during log session
            public uint CpuSpeedInMHz; // Cpu Speed in MHz
            public IntPtr LoggerName; // Logger Name
            public IntPtr LogFileName; // LogFile Path
            public TIME_ZONE_INFORMATION TimeZone; // Machine time zone
            public Int64 BootTime; // System boot time
            public Int64 PerfFreq; // Frequency of QPC
            public Int64 StartTime; // Trace Start time
            public uint ReservedFlags; // ClockType, etc
            public uint BuffersLost; // Buffer lost during StartTrace
        }


        //
        // Define EVENT_TRACE_LOGFILE to represent the argument to OpenTrace()
        //
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
        public struct EVENT_TRACE_LOGFILEW
        {
            /// <summary>
            /// OpenTrace is declared with ref, so this struct is marshaled in and out and both
            /// strings are copied for the call. They need not outlive the call, but the callbacks
            /// below do.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string LogFileName; // Logfile Name
            [MarshalAs(UnmanagedType.LPWStr)]
            public string LoggerName; // LoggerName
            public Int64 CurrentTime; // timestamp of last event
            public uint BuffersRead; // buffers read to date
            /// <summary>
            /// Combine the PROCESS_TRACE_MODE_* constants here. EVENT_RECORD selects the
            /// EventCallback signature that takes an EVENT_RECORD*, and REAL_TIME reads a live
            /// session named by LoggerName instead of LogFileName.
            /// </summary>
            public uint ProcessTraceMode; // Using PROCESS_TRACE_MODE_* flags
            public EVENT_TRACE CurrentEvent; // Current Event from this stream.
            public TRACE_LOGFILE_HEADER LogfileHeader; // logfile header structure
            /// <summary>
            /// The marshaler creates a native thunk for this delegate. The caller must keep the
            /// delegate instance reachable for as long as ProcessTrace can call back; if it is
            /// collected, the native side calls into freed code.
            /// </summary>
            public EventTraceBufferCallback BufferCallback; // callback before each buffer is read
            //
            // following variables are filled for BufferCallback.
            //
            public Int32 BufferSize;
            public Int32 Filled;
            public Int32 EventsLost;
            //
            // following needs to be propaged to each buffer
            //
            public EventTraceEventCallback EventCallback; // callback for every event
            public Int32 IsKernelTrace; // TRUE for kernel logfile
            public IntPtr Context; // reserved for internal use
        }


        /// <summary>
        /// The native struct is 172 bytes: a 4-byte bias, two 64-byte name buffers (32 UTF-16 chars
        /// each), two 16-byte SYSTEMTIME blocks (8 ushorts each) and two 4-byte biases. Size pins
        /// that total so the fields after TimeZone keep their native offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Size = 172)]
        public struct TIME_ZONE_INFORMATION
        {
            public uint bias;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string standardName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8,
                       ArraySubType = UnmanagedType.U2)]
            public UInt16[] standardDate;
            public uint standardBias;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string daylightName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8,
                       ArraySubType = UnmanagedType.U2)]
            public UInt16[] daylightDate;
            public uint daylightBias;
        }


        public delegate Boolean EventTraceBufferCallback([In] IntPtr logfile);
        public unsafe delegate void EventTraceEventCallback([In] EVENT_RECORD* rawData);

        //
        // The Buffer Context is used to identify the Provider Context under which
        // an event was logged. For events logged under NT Kernel Logger, the Provider Context
        // will be filled with the Processor Number and Logger ID values. This is the same
        // information that was previously contained in the ThreadId and ProcessId fields of
        // the Event Header.
        //
        // The ThreadId/ProcessId fields for a Context-Less Event will be filled with -1.
        //
        public struct BUFFER_CONTEXT
        {
            public byte ProcessorNumber; // Processor Number
            public byte Alignment; // Data Alignment
            public ushort LoggerId; // Logger Id
        }


        //
        // This header is used for all events logged to a event tracing logger session.  This
        // header is the same for all event versions and is always in this form.
        [Flags]
        public enum EventHeaderFlags : ushort
        {
            ExtendedInfo = 0x0001, // Event contains extended data
            PrivateSession = 0x0002, // Event is from a private logger session
            StringOnly = 0x0004, // Event contains string message as only data
            TraceMessage = 0x0008, // Event is a TraceMessage() or TraceMessageVa() event
            NoCpuTime = 0x0010, // Kernel events do not contain CPU time
            _32BitHeader = 0x0020, // Denotes headers logged on 32-bit OS
            _64BitHeader = 0x0040, // Denotes headers logged on 64-bit OS
            ClassicHeader = 0x0100, // Denotes a classic header event
            ProcessorIndex = 0x0200, // Denotes that the NT Kernel Logger's Context will contain a Logger Id and a Processor Number instead of the ThreadId/ProcessId
        }


#pragma warning disable CS0169
#pragma warning disable CS0649
        public struct EVENT_HEADER
        {
            public ushort Size; // Event Size
            public ushort HeaderType; // Header Type
            /// <summary>
            /// Declared as a ushort enum so the field keeps the two-byte native width and the
            /// header offsets stay fixed.
            /// </summary>
            public EventHeaderFlags Flags; // Flags
            public ushort EventProperty; // User given event property
            public Int32 ThreadId; // Thread Id
            public Int32 ProcessId; // Process Id
            public Int64 TimeStamp; // Event Timestamp
            public Guid ProviderId; // Provider Id
            public ushort Id; // Event Id
            public byte Version; // Event Version
            public byte Channel; // Channel
            public byte Level; // Level
            public byte Opcode; // Opcode
            public ushort Task; // Task
            public UInt64 Keyword; // Keyword
            public Int32 KernelTime; // Kernel Mode CPU ticks
            public Int32 UserTime; // User mode CPU ticks
            public Guid ActivityId; // Activity Id
        }


        //
        // Buffer Context is the information about the buffer from provider where this
        // message comes from
        //
        // This is the new EventRecord structure for Vista. The old EventRecord structure has
        // been renamed as EventRecord32 and is only available on 32-bit platforms. The new
        // EventRecord structure natively represents all events logged by both 32-bit or 64-bit
        // processes.
        //
        public struct EVENT_RECORD
        {
            public EVENT_HEADER EventHeader; // Event header
            public BUFFER_CONTEXT BufferContext; // Buffer context
            public ushort ExtendedDataCount; // number of extended data items
            public ushort UserDataLength; // user data length
            public IntPtr ExtendedData; // Pointer to an array of extended data items
            public IntPtr UserData; // user data
            public IntPtr UserContext; // context from OpenTrace()
        }


        //-----------------------------------------------------------
        // Wnode Header for Trace APIs
        //
        // If TRACE_MESSAGE flag is set, this wnode is a message wnode
        //
        //
        // Values for the flags field
        //
        // WNODE_FLAG_TRACED_GUID          denotes a trace
        //
        // WNODE_FLAG_USE_MOF_PTR          this wnode represents a single tracing
        // event. Each data block is
        //                                 a MOF_FIELD and has a pointer to data,
        //                                 and
        //                                 optionally a pointer to a string. The
        //                                 kernel
        //                                 will combine all the data blocks into a
        //                                 single
        //                                 message. Max of 63 data blocks per
        //                                 WNODE_FLAG_USE_MOF_PTR
        //-------------------------------------------------------------------------


        [StructLayout(LayoutKind.Explicit)]
        public struct WNODE_HEADER
        {
            /// <summary>
            /// Explicit offsets mirror the native union layout: HistoricalContext and
            /// VersionLinkage share offset 8, and KernelHandle and TimeStamp share offset 16.
            /// Writing one member of a pair overwrites the other.
            /// </summary>
            [FieldOffset(0)] public int BufferSize; // Size of entire buffer inclusive
            // of this ULONG

            [FieldOffset(4)] public uint ProviderId; // Provider Id of driver returning
            // this buffer

            [FieldOffset(8)] public UInt64 HistoricalContext; // Logger use


            [FieldOffset(8)] public VersionLinkageType VersionLinkage;

            /// <summary>
            /// On a 64-bit process this IntPtr spans all of offset 16 to 24, the same bytes as
            /// TimeStamp. On a 32-bit process it covers only the lower half, so the two views then
            /// differ.
            /// </summary>
            [FieldOffset(16)] public IntPtr KernelHandle; // filled in before return to
            // user mode


            [FieldOffset(16)] public Int64 TimeStamp; // Timestamp as returned in units of
            // 100ns
            // since 1/1/1601

            [FieldOffset(24)] public Guid Guid; // Guid for data block returned with
            // results

            [FieldOffset(40)] public uint ClientContext;
            /// <summary>
            /// With Guid at 24 taking 16 bytes, ClientContext at 40 and Flags at 44, the header is
            /// 48 bytes. Every offset above has to stay fixed, or StartTrace and ControlTrace will
            /// read the properties at the wrong place.
            /// </summary>
            [FieldOffset(44)] public uint Flags; // Flags, see below


            public struct VersionLinkageType
            {
                public uint Version; // Application Version
                public uint Linkage; // linkage field (reserved)
            }
        }


        [StructLayout(LayoutKind.Sequential)]
        public struct EVENT_TRACE_PROPERTIES
        {
            /// <summary>
            /// Wnode must come first. Wnode.BufferSize has to cover this struct plus the name space
            /// that follows it in the same allocation, and Flags is expected to carry
            /// WNODE_FLAG_TRACED_GUID.
            /// </summary>
            public WNODE_HEADER Wnode; // Allows privileged mode update

            // Following are used for StartTrace when opening new file
            public uint BufferSize; // buffer size for logging (kbytes)
            public uint MinimumBuffers; // minimum to preallocate
            public uint MaximumBuffers; // maximum buffers allowed
            public uint MaximumFileSize; // maximum logfile size (in MBytes)
            public uint LogFileMode; // sequential, circular
            public uint FlushTimer; // buffer flush timer, in seconds
            public uint EnableFlags; // trace enable flags
            public Int32 AgeLimit; // unused

            // Following are filled on return from StartTrace
            public uint NumberOfBuffers; // no of buffers in use
            public uint FreeBuffers; // no of buffers free
            public uint EventsLost; // event records lost
            public uint BuffersWritten; // no of buffers written to file
            public uint LogBuffersLost; // no of logfile write failures
            public uint RealTimeBuffersLost; // no of rt delivery failures
            /// <summary>
            /// IntPtr follows process bitness here, so the struct size, and any offset computed
            /// from it, differs between 32-bit and 64-bit builds.
            /// </summary>
            public IntPtr
                LoggerThreadId; // thread id of Logger

            // Following need to be set and are not filled on return
            public uint LogFileNameOffset; // Logfile name offset
            public uint LoggerNameOffset; // Logger name offset
        }


        [StructLayout(LayoutKind.Sequential)]
        public struct EVENT_TRACE
        {
            /// <summary>
            /// The header type is referenced through another NativeMethods class by its full name,
            /// not this one.
            /// </summary>
            public CdfProvider.NativeMethods.EVENT_TRACE_HEADER Header; // Event trace header
            public uint InstanceId; // Instance Id of this event
            public uint ParentInstanceId; // Parent Instance Id.
            public Guid ParentGuid; // Parent Guid;
            public IntPtr MofData; // Pointer to Associated Mof Data
            public Int32 MofLength; // Associated Mof Data Length
            public BUFFER_CONTEXT BufferContext; // buffer context
        }

        #endregion
    }
}

using System;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// Defines a set of optional values that applications can use to define a capture session.
    /// </summary>
    /// <remarks>
    /// <format type="text/markdown"><![CDATA[
    /// Example usage.
    ///
    ///     public static void StartAndConfigureSession()
    ///     {
    ///         CdfCaptureOptions captureOptions = new CdfCaptureOptions();
    ///
    ///         // Override the default log file mode to be CdfCaptureFileMode.CircularLog.
    ///         captureOptions.FileMode = CdfCaptureFileMode.CircularLog;
    ///
    ///         using (var cdfCapture = CdfCapture.Start(
    ///                 sessionName: Assembly.GetExecutingAssembly().GetName().Name + "." + Process.GetCurrentProcess().Id + ".etl",
    ///                 captureOptions: captureOptions))
    ///         {
    ///             cdfCapture.EnableModules(Trace.TraceModule.TraceProvider.TraceModuleId.ToString());
    ///
    ///             // Perform tasks
    ///        }
    ///     }
    /// ]]></format>
    /// </remarks>
    public sealed class CdfCaptureOptions
    {
        /// <summary>
        /// <para><see langword="const"/> CDF_CAPTURE_FILE_MODE_CIRCULAR_LOG = 1</para>
        /// <para type="description">
        /// By default, a trace session file grows based on your configuration while logging events. You can configure the file size and the interval at which the events are flushed to the log file. When the log file size reaches the maximum size specified during configuration, the logging stops.
        ///
        /// Use this mode to configure a trace session to run in a continuous loop where new events overwrite the oldest events in the buffer after the logging reaches the specified maximum log file size. When configured in this mode, events are written to the log file and an in-memory buffer simultaneously. New events are inserted into the buffer until the buffer is full. After the buffer is full, the new events must wait for an empty buffer to store the data. This queue continues until the trace session is stopped. This means that old events are discarded by new incoming events after the log file size reaches the maximum size.
        ///
        /// Do not use with the CDF_CAPTURE_FILE_MODE_APPEND option.
        ///
        /// For more information about this value, see
        /// <see href="http://msdn.microsoft.com/en-us/library/aa363735%28VS.85%29.aspx">Enabling Logging in Your Trace Session</see>.
        ///
        /// When creating a CDF log file for the in-memory logs only this setting can be used for the FileMode CdfCaptureOptions property.
        ///
        ///     new CdfCaptureOptions
        ///     {
        ///         FileMode = CdfCaptureFileMode.CircularLog,
        ///     };
        /// </para>
        /// </summary>
        public const CdfCaptureFileMode DefaultFileMode = CdfCaptureFileMode.CircularLog;

        /// <summary>
        /// <para><see langword="const"/> CDF_CAPTURE_DEFAULT_APPEND_TO_EXISTING_FILE = false</para>
        /// <para type="description">
        /// The default value of <see cref="AppendToExistingFile"/>.
        /// </para>
        /// </summary>
        public const bool DefaultAppendToExistingFile = false;

        /// <summary>
        /// <para><see langword="const"/> CDF_CAPTURE_DEFAULT_MAXIMUM_FILE_SIZE_MEGABYTES = 200</para>
        /// <para type="description">
        /// The default maximum log file size.
        /// </para>
        /// </summary>
        public const int DefaultMaximumFileSize = 200;

        /// <summary>
        /// <para><see langword="const"/> CDF_CAPTURE_DEFAULT_PRE_ALLOCATE_FILE = false</para>
        /// <para type="description">
        /// By default, a trace session file grows based on your configuration while logging events.
        /// You can configure the file size and the interval at which the events are flushed to the
        /// log file. When the log file size reaches the maximum size specified during configuration,
        /// the logging stops.
        ///
        /// Use this mode to configure the trace session to allocate the maximum size for the log file
        /// at the beginning of the trace session itself. The file size does not grow when events are
        /// logged because the space for the file is pre-allocated.
        ///
        /// Use together with EVENT_TRACE_FILE_MODE_SEQUENTIAL and EVENT_TRACE_FILE_MODE_CIRCULAR values.
        ///
        /// For more information about this value, see
        /// <see href="http://msdn.microsoft.com/en-us/library/aa363735%28VS.85%29.aspx">Enabling Logging in Your Trace Session</see>.
        /// </para>
        /// </summary>
        public const bool DefaultPreAllocateFile = false;

        /// <summary>
        /// <para><see langword="const"/> CDF_CAPTURE_DEFAULT_DELAY_OPEN_FILE = false</para>
        /// <para type="description">
        /// Use this member to delay opening the log file until the first event is written to the session.
        ///
        /// Use together with EVENT_TRACE_FILE_MODE_SEQUENTIAL and EVENT_TRACE_FILE_MODE_CIRCULAR values.
        ///
        /// For more information about this value, see
        /// <see href="http://msdn.microsoft.com/en-us/library/aa363735%28VS.85%29.aspx">Enabling Logging in Your Trace Session</see>.
        /// </para>
        /// </summary>
        public const bool DefaultDelayOpenFile = false;

        /// <summary>
        /// Used only as a documented default; the auto-log path computes its own default from
        /// whether providers were supplied.
        /// </summary>
        public const bool DefaultPrivateInProc = false;

        /// <summary>
        /// <para><see langword="const"/> CDF_CAPTURE_CLOCK_TYPE_HIGH_RESOLUTION = 1</para>
        /// <para type="description">
        /// Configures the trace session to timestamp events in CPU ticks. Event Tracing for Windows (ETW)
        /// uses the event timestamps for the duration calculation. The chronological order of events is
        /// used for the event duration calculation.
        ///
        /// To improve performance when using temporary log files, use the default value. This value has
        /// less overhead than the other settings. However, this value may require a translation when
        /// converting from CPU ticks to human readable timestamps.
        /// </para>
        /// </summary>
        public const CdfCaptureClockType DefaultClockType = CdfCaptureClockType.HighResolution;

        /// <summary>
        /// -1 sets every bit, enabling all flags.
        /// </summary>
        public const int DefaultFlags = -1;

        /// <summary>
        /// Example: 0x10 is level 16.
        /// </summary>
        public const int DefaultLevel = 0x10;

        /// <summary>
        /// <para><see langword="const"/> CDF_CAPTURE_DEFAULT_BUFFER_SIZE = 256</para>
        /// <para type="description">
        /// Specifies the default size of the buffer in kilobytes (KB).
        ///
        /// On a 32-bit platform with more than 2 GB of memory and 4 processors, this value is 256KB.
        /// On a 64-bit platform, this value is 512KB. To improve ETW performance and provide less
        /// overhead, reduce the buffer size.
        ///
        /// Within the trace control function, such as StartTrace, if BufferSize is 0 when LogFileName
        /// is specified then a default buffer size must be used.
        ///
        /// Memory is allocated from nonpaged pool. The largest size that you can specify is 1024KB.
        /// The default is the system memory page-size. If BufferSize is less than the default value
        /// during ETW session initialization, Windows uses the default system memory page-size to
        /// prepare the ETW session buffer.
        ///
        /// For more information about this value, see
        /// <see href="http://msdn.microsoft.com/en-us/library/aa363784.aspx">EVENT_TRACE_PROPERTIES.BufferSize</see>.
        /// </para>
        /// </summary>
        public const int DefaultBufferSize = 256;

        /// <summary>
        /// <para><see langword="const"/> CDF_CAPTURE_DEFAULT_MINIMUM_BUFFERS = 512</para>
        /// <para type="description">
        /// The minimum number of buffers that Windows uses to cache events.
        ///
        /// For more information about this value, see
        /// <see href="http://msdn.microsoft.com/en-us/library/aa363784.aspx">EVENT_TRACE_PROPERTIES.MinimumBuffers</see>.
        /// </para>
        /// </summary>
        public const int DefaultMinimumBuffers = 512;

        /// <summary>
        /// <para><see langword="const"/> CDF_CAPTURE_DEFAULT_MAXIMUM_BUFFERS = 1024</para>
        /// <para type="description">
        /// The maximum number of buffers that Windows uses to cache events.
        ///
        /// For more information about this value, see
        /// <see href="http://msdn.microsoft.com/en-us/library/aa363784.aspx">EVENT_TRACE_PROPERTIES.MaximumBuffers</see>.
        /// </para>
        /// </summary>
        public const int DefaultMaximumBuffers = 1024;

        /// <summary>
        /// <para><see langword="const"/> CDF_CAPTURE_DEFAULT_FLUSH_TIMER = 0</para>
        /// <para type="description">
        /// Windows always flushes the events when the trace session stops. In addition, you can use
        /// this member to specify how often Windows flushes the events from the cache to the trace log.
        ///
        /// Use to flush the events. For example, set this value to 5 to specify that Windows flushes
        /// the events every 5 seconds.
        ///
        /// Does not change the flushing behavior when the trace session is a private session logger
        /// or will deliver events directly to the event trace callback.
        ///
        /// For more information about this value, see
        /// <see href="http://msdn.microsoft.com/en-us/library/aa363784.aspx">EVENT_TRACE_PROPERTIES.FlushTimer</see>.
        /// </para>
        /// </summary>
        public const int DefaultFlushTimer = 0;

        public CdfCaptureOptions()
        {
        }

        public override string ToString()
        {
            return string.Format(
                null,
                "LogFileName={0}, FileMode={1}, AppendToExistingFile={2}, MaximumFileSize={3}, PreAllocateFile={4}, DelayOpenFile={5}, PrivateInProc={6}, ClockType={7}, Flags={8}, Level={9}, BufferSize={10}, MinimumBuffers={11}, MaximumBuffers={12}, FlushTimer={13}",
                LogFileName,
                FileMode,
                AppendToExistingFile,
                MaximumFileSize,
                PreAllocateFile,
                DelayOpenFile,
                PrivateInProc,
                ClockType,
                Flags,
                Level,
                BufferSize,
                MinimumBuffers,
                MaximumBuffers,
                FlushTimer);
        }

        /// <summary>
        /// Builds the ETW log file mode bit mask from the options.
        /// </summary>
        internal uint ToLogFileMode()
        {
            uint logFileMode;
            // With a record handler, all file flags are ignored and the session delivers events in
            // real time only.
            if (m_traceRecordHandler == null)
            {
                logFileMode = (uint)FileMode;
                if (AppendToExistingFile)
                {
                    logFileMode |= 0x00000004 /* EVENT_TRACE_FILE_MODE_APPEND */;
                }

                if (PreAllocateFile)
                {
                    logFileMode |= 0x00000020 /* EVENT_TRACE_FILE_MODE_PREALLOCATE */;
                }

                if (DelayOpenFile)
                {
                    logFileMode |= 0x00000200 /* EVENT_TRACE_DELAY_OPEN_FILE_MODE */;
                }

                // Private in-proc always also sets private logger mode; the two bits are added
                // together.
                if (PrivateInProc)
                {
                    logFileMode |= 0x00020000 /* EVENT_TRACE_PRIVATE_IN_PROC */ | 0x00000800 /* EVENT_TRACE_PRIVATE_LOGGER_MODE */;
                }
            }
            else
            {
                logFileMode = 0x00000100 /* EVENT_TRACE_REAL_TIME_MODE */;
            }

            return logFileMode;
        }

        private ICdfCaptureTraceRecordHandler m_traceRecordHandler;

        /// <summary>
        /// Gets or sets the <see cref="CdfCapture" /> delegate object to receive individual logging events as they occur.
        /// </summary>
        /// <value>
        /// The supplied <see cref="CdfCapture" /> handler or <see langword="null" />.
        /// The default value is <see langword="null" />.
        /// </value>
        public ICdfCaptureTraceRecordHandler TraceRecordHandler
        {
            get
            {
                return m_traceRecordHandler;
            }

            set
            {
                ThrowIfReadonly();
                m_traceRecordHandler = value;
            }
        }

        /// <summary>
        /// <para>
        /// A <see cref="string" /> that indicates the log file to create or null for an
        /// application to capture the events in real-time arcoss the CdfCapitureOptions.TraceRecordHandler.
        /// </para>
        /// <para>
        /// This value can contain an absolute or relative path or environment variables. If the LogFileMode
        /// member contains the <see cref="CdfCaptureOptions.AppendToExistingFile" /> value, the file name
        /// must specify the path to an existing log file. Otherwise, the trace control function creates
        /// a log file with this name (and path).
        /// </para>
        /// <para>
        /// If set to null the CdfCapture class will use the value of CDF_CAPTURE_DEFAULT_LOGGER_NAME which is defined
        /// as "&lt;Assembly name &gt;_&lt;Assembly Version&gt;_&lt;ProcessId&gt;_&lt;Process Name&gt;.etl", e.g. "ImageViewer_1.0_1432_ImageViewerExe.etl".
        /// </para>
        /// </summary>
        /// <value>
        /// A <see cref="string" /> that indicates the log file to create or null for an
        /// application to capture the events in real-time arcoss the
        /// CdfCapitureOptions.TraceRecordHandler. </p>This value can contain an absolute or relative
        /// path or environment variables. If the <see cref="FileMode" /> member contains the
        /// <see cref="CdfCaptureOptions.AppendToExistingFile" /> value, the file name must specify the path to an existing log file.
        /// Otherwise, the trace control function creates a log file with this name (and path).
        /// </p>
        /// If set to null the CdfCapture class will use the value of CDF_CAPTURE_DEFAULT_LOGGER_NAME which is defined
        /// as &lt;Assembly name &gt;_&lt;Assembly Version&gt;_&lt;ProcessId&gt;_&lt;Process Name&gt;.etl, e.g. "ImageViewer_1.0_1432_ImageViewerExe.etl".
        /// </value>
        public string LogFileName
        {
            get
            {
                return m_logFileName;
            }

            set
            {
                ThrowIfReadonly();
                // An empty string is stored as null, so later null checks treat empty and missing
                // names alike.
                m_logFileName = string.IsNullOrEmpty(value) ? null : value;
            }
        }

        private string m_logFileName;

        /// <summary>
        /// <para>
        /// A <see cref="CdfCaptureFileMode" /> flag value.
        /// </para>
        /// <para>
        /// If none of these flags are set, a session trace run continuously until it is stopped.
        /// If multiple flags (mutually exclusive ones) are set, this function returns an error.
        /// </para>
        /// <para>
        /// When creating a CDF log file for the in-memory logs only the CdfCaptureFileMode.CircularLog setting
        /// can be used for this CdfCaptureOptions property.
        /// </para>
        /// <para>
        /// \
        /// <see href="http://msdn.microsoft.com/library/windows/desktop/aa364160(v=vs.85).aspx">Controlling Event Flow</see> 
        /// contains a list of flags.
        /// </para>
        /// </summary>
        /// <value>
        /// A <see cref="CdfCaptureFileMode" /> flag value.
        /// <para>
        /// If none of these flags are set, a session trace run continuously until it is stopped.
        /// If multiple flags (mutually exclusive ones) are set, this function returns an error.
        /// </para>
        /// <para>
        /// When creating a CDF log file for the in-memory logs only the <see cref="CdfCaptureFileMode.CircularLog" /> setting
        /// can be used for this CdfCaptureOptions property.
        /// </para>
        /// <para>
        /// \<see href="http://msdn.microsoft.com/library/windows/desktop/aa364160(v=vs.85).aspx">Controlling Event Flow</see>
        /// contains a list of flags.
        /// </para>
        /// </value>
        public CdfCaptureFileMode FileMode
        {
            get
            {
                return m_fileMode;
            }

            set
            {
                ThrowIfReadonly();
                m_fileMode = value;
                // Switching to MultipleSequentialLogs clears append, since the append setter only
                // allows SequentialLog; other mode changes leave append as it is.
                if (m_fileMode == CdfCaptureFileMode.MultipleSequentialLogs && m_appendToExistingFile)
                {
                    AppendToExistingFile = false;
                }
            }
        }

        private CdfCaptureFileMode m_fileMode = DefaultFileMode;

        /// <summary>
        /// Gets or sets a value whether events should be appended to an existing log file.
        /// </summary>
        /// <value>
        /// A <see langword="bool" /> The log file supports the append mode. To configure the session to
        /// append events to an existing log file, set this value and use only the
        /// <see cref="CdfCaptureFileMode.SequentialLog" /> mode. Setting this value switches the clock type to
        /// <see cref="CdfCaptureClockType.SystemTime" />.
        /// <p>
        /// If the file name (in LogFileName member) does not specify the name of an existing log file
        /// or if the file is not a log file, Windows will fail the request. If the name specifies an
        /// existing log file that has already reached its maximum file size, Windows logs the events
        /// but the file size does not change.
        /// </p>
        /// <p>
        /// Use this member to get the events starting from where the last trace session stopped. You
        /// specify a name for each old log file or specify new names for each new log file; for example,
        /// you could name the file using the date. When a log file is completed, you can either delete
        /// it or save it for later use, for example, to use during debugging.
        /// </p>
        /// </value>
        public bool AppendToExistingFile
        {
            get
            {
                return m_appendToExistingFile;
            }

            set
            {
                ThrowIfReadonly();
                if (value)
                {
                    // Setting false is always allowed; only enabling append is checked.
                    if (m_fileMode != CdfCaptureFileMode.SequentialLog)
                    {
                        throw new ArgumentException(
                                "AppendToExistingFile is only allowed when FileMode == SequentialLog.");
                    }

                    // The clock type is changed before the PrivateInProc check, so a failed set
                    // still leaves SystemTime behind.
                    m_clockType = CdfCaptureClockType.SystemTime;
                    if (value && m_privateInProc)
                    {
                        throw new ArgumentException("AppendToExistingFile and PrivateInProc are mutually exclusive.");
                    }
                }

                m_appendToExistingFile = value;
            }
        }

        private bool m_appendToExistingFile;

        /// <summary>
        /// Gets or sets the maximum log file size.
        /// </summary>
        /// <value>
        /// A <see langword="int" /> maximum log file size. Valid only when the FileMode
        /// is <see cref="CdfCaptureFileMode.CircularLog" /> or <see cref="CdfCaptureFileMode.SequentialLog" />.
        /// The required range may
        /// vary per Windows version. For example, on Windows XP the maximum file size is
        /// 1,638,400 MB. When the log file reaches its maximum size, the ETW subsystem starts
        /// logging events to a new log file. You can specify the number of log files by using
        /// the EVENT_TRACE_FILE_MODE_NUMBER_LOGFILES flag. If the value of the MaximumFileSize
        /// member is greater than the available disk space, the file system is filled, which causes
        /// other system problems such as a cessation in event logging by the event log service.
        /// </value>
        public int MaximumFileSize
        {
            get
            {
                return m_maximumFileSize;
            }

            set
            {
                ThrowIfReadonly();
                if (value < 0)
                {
                    throw new ArgumentException("MaximumFileSize cannot be negative.");
                }

                // Zero is only accepted for SequentialLog; FileMode must be set first, since
                // setting it later does not recheck this value.
                if (value == 0 && m_fileMode != CdfCaptureFileMode.SequentialLog)
                {
                    throw new ArgumentException("MaximumFileSize can be 0 only when FileMode == SequentialLog.");
                }

                m_maximumFileSize = value;
            }
        }

        private int m_maximumFileSize = DefaultMaximumFileSize;

        /// <summary>
        /// Gets or sets a value whether the ETW subsystem allocates the log file.
        /// </summary>
        /// <value>
        /// A <see langword="bool" /> If the file name (in the LogFileName member) does not specify the name of an
        /// existing log file or if the file is not a log file, Windows will fail the request. If the
        /// name specifies an existing log file, the behavior depends on the current file mode setting.
        /// </value>
        public bool PreAllocateFile
        {
            get
            {
                return m_preAllocateFile;
            }

            set
            {
                ThrowIfReadonly();
                // Only checked here; setting PrivateInProc after PreAllocateFile does not recheck,
                // so order of assignment matters.
                if (value && m_privateInProc)
                {
                    throw new ArgumentException("PreAllocateFile and PrivateInProc are mutually exclusive.");
                }

                m_preAllocateFile = value;
            }
        }

        private bool m_preAllocateFile;

        /// <summary>
        /// Gets or sets whether to delay opening the log file until the first event arrives.
        /// </summary>
        /// <value>
        /// <p>
        /// A <see langword="bool" /> Use to delay opening the log file until the first event
        /// arrives when using either the <see cref="CdfCaptureFileMode.CircularLog" /> or
        /// <see cref="CdfCaptureFileMode.MultipleSequentialLogs" /> values.
        /// </p>
        /// </value>
        public bool DelayOpenFile
        {
            get
            {
                return m_delayOpenFile;
            }

            set
            {
                ThrowIfReadonly();
                m_delayOpenFile = value;
            }
        }

        private bool m_delayOpenFile;

        /// <summary>
        /// Gets or sets a value indicating whether to enable support for Private and In-Proc providers.
        /// </summary>
        /// <value>
        /// A <see langword="bool" /> Use to configure the session as a private, in-process trace session.
        /// While <see langword="false" />, the default value, the session is a regular trace session.
        /// </value>
        /// <remarks>
        /// <format type="text/markdown"><![CDATA[
        /// If you are a controller and you set this member and use an older provider that is neither
        /// In-Proc or Private aware, the trace session receives no events from the provider.
        ///
        /// For more information about this value, see
        /// <see href="http://msdn.microsoft.com/en-us/library/windows/desktop/aa363790%28v=vs.85%29.aspx">Defining a Private Session Logger</see>.
        ///
        /// For Windows Server 2008 R2 and Windows 7:  Because no system privilege is required to consume
        /// events from the in-proc event notification target, anyone can view the events. Providers should
        /// be careful about what they write in their in-proc trace session to avoid publishing private data.
        /// ]]></format>
        /// </remarks>
        public bool PrivateInProc
        {
            get
            {
                return m_privateInProc;
            }

            set
            {
                ThrowIfReadonly();
                // No cross-checks run here, so PrivateInProc conflicts are detected only when the
                // other property is set after it.
                m_privateInProc = value;
            }
        }

        private bool m_privateInProc;

        /// <summary>
        /// Gets or sets the type of clock that Event Tracing for Windows (ETW) uses when it inserts a timestamp
        /// for each event.
        /// </summary>
        /// <value>
        /// A <see cref="CdfCaptureClockType" />
        /// </value>
        public CdfCaptureClockType ClockType
        {
            get
            {
                return m_clockType;
            }

            set
            {
                ThrowIfReadonly();
                m_clockType = value;
            }
        }

        private CdfCaptureClockType m_clockType = DefaultClockType;

        /// <summary>
        /// A value to specify which conditions must be fulfilled to log the event.
        /// </summary>
        /// <remarks>
        /// <format type="text/markdown"><![CDATA[
        /// This value is in addition to the default checking for event level and keyword value.
        ///
        /// For more information about this value, see EnableFlags.
        /// ]]></format>
        /// </remarks>
        public int Flags
        {
            get
            {
                return m_flags;
            }

            set
            {
                ThrowIfReadonly();
                m_flags = value;
            }
        }

        private int m_flags = DefaultFlags;

        public int Level
        {
            get
            {
                return m_level;
            }

            set
            {
                ThrowIfReadonly();
                m_level = value;
            }
        }

        private int m_level = DefaultLevel;

        public int BufferSize
        {
            get
            {
                return m_bufferSize;
            }

            set
            {
                ThrowIfReadonly();
                m_bufferSize = value;
            }
        }

        private int m_bufferSize = DefaultBufferSize;

        public int MinimumBuffers
        {
            get
            {
                return m_minimumBuffers;
            }

            set
            {
                ThrowIfReadonly();
                m_minimumBuffers = value;
            }
        }

        private int m_minimumBuffers = DefaultMinimumBuffers;

        public int MaximumBuffers
        {
            get
            {
                return m_maximumBuffers;
            }

            set
            {
                ThrowIfReadonly();
                m_maximumBuffers = value;
            }
        }

        private int m_maximumBuffers = DefaultMaximumBuffers;

        public int FlushTimer
        {
            get
            {
                return m_flushInterval;
            }

            set
            {
                ThrowIfReadonly();
                m_flushInterval = value;
            }
        }

        private int m_flushInterval;

        /// <summary>
        /// Once set, every setter throws InvalidOperationException, so options must be fully
        /// configured first.
        /// </summary>
        internal bool m_isReadOnly;

        private void ThrowIfReadonly()
        {
            if (m_isReadOnly)
            {
                throw new System.InvalidOperationException("Options are read-only.");
            }
        }
    }
}

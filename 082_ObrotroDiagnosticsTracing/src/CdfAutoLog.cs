using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// Utilized to collect CDF Log files.
    /// </summary>
    /// <remarks>
    /// <format type="text/markdown"><![CDATA[
    /// This object is designed to be used in a <c>using</c> block.
    ///
    /// The <see cref="Start"/> method instantiates a new capture session.
    ///
    /// The <see cref="Dispose"/> method stops the capture session.
    ///
    /// Designed to be configurable using application configuration parameters.
    ///
    /// Example usage
    ///
    ///     using (CdfAutoLog.Start())
    ///     {
    ///         // Perform tasks
    ///     }
    ///
    /// The <see cref="Start"/> method reads the following parameters to determine how to capture logs.
    ///
    /// *   CdfAutoLog.Enabled - <bool>
    ///     This parameter determines if auto logging of CDF logs is active or not. If value is
    ///     <bool>false</bool> no capture session is started.
    ///     </p>
    ///     Default Value: <bool>true</bool>
    ///
    /// *   CdfAutoLog.LogFileName - <string>
    ///     This parameter determines the name of the log file that will contain the CDF tracing logs.
    ///     If this value is <see langword="null"/> or empty the log file will be the session name
    ///     followed by ".etl".
    ///     For more information about this value, see <see cref="CdfCapture.Start(string, CdfCaptureOptions, ICdfCaptureTraceRecordHandler)"/>.
    ///     </p>
    ///     Default Value: <see langword="null"/>
    ///
    /// *   CdfAutoLog.FileMode - <see cref="CdfCaptureFileMode"/>
    ///     This parameter determines the file mode that the Event Tracing for Windows (ETW) subsystem should use
    ///     when capturing the log file. For more information about this value, see
    ///     <see href="http://msdn.microsoft.com/en-us/library/aa363735%28VS.85%29.aspx">Enabling Logging in Your Trace Session</see>.
    ///     </p>
    ///     Default Value: <see cref="CDF_CAPTURE_FILE_MODE_CIRCULAR_LOG"/>
    ///
    /// *   CdfAutoLog.AppendToExistingFile - <bool>
    ///     This parameter determines if events should be appended to an existing log file or not.
    ///     For more information about this value, see
    ///     <see href="http://msdn.microsoft.com/en-us/library/aa363735%28VS.85%29.aspx">Enabling Logging in Your Trace Session</see>.
    ///     </p>
    ///     Default Value: <bool>false</bool>
    ///
    /// *   CdfAutoLog.MaximumFileSize - <int>
    ///     This parameter determines the maximum size of the log file created by the Event Tracing for Windows (ETW) subsystem.
    ///     This value is dependent on the current value of the <see cref="FileMode"/> parameter.
    ///     For more information about this value, see
    ///     <see href="http://msdn.microsoft.com/en-us/library/aa363735%28VS.85%29.aspx">Enabling Logging in Your Trace Session</see>.
    ///     </p>
    ///     Default Value: <int>200</int> MBytes
    ///
    /// *   CdfAutoLog.PreAllocateFile - <bool>
    ///     This parameter determines if the Event Tracing for Windows (ETW) subsystem should pre-allocate the log file or
    ///     grow it as needed. For more information about this value, see
    ///     <see href="http://msdn.microsoft.com/en-us/library/aa363735%28VS.85%29.aspx">Enabling Logging in Your Trace Session</see>.
    ///     </p>
    ///     Default Value: <bool>false</bool>
    ///
    /// *   CdfAutoLog.DelayOpenFile - <bool>
    ///     This parameter determines if the Event Tracing for Windows (ETW) subsystem should delay opening the log file
    ///     or not. For more information about this value, see
    ///     <see href="http://msdn.microsoft.com/en-us/library/aa363735%28VS.85%29.aspx">Enabling Logging in Your Trace Session</see>.
    ///     </p>
    ///     Default Value: <bool>false</bool>
    ///     
    /// *   CdfAutoLog.PrivateInProc - <bool>
    ///     This parameter determines if the Event Tracing for Windows (ETW) subsystem should process events for providers that support
    ///     private and in-proc logging. For more information about this option, see
    ///     <see href="http://msdn.microsoft.com/en-us/library/windows/desktop/aa363790%28v=vs.85%29.aspx">Defining a Private Session Logger</see>.
    ///     </p>
    ///     Type: <bool>
    ///     Default Value: <bool>true</bool> if trace providers are supplied, otherwise <bool>false</bool>
    ///
    /// *   CdfAutoLog.ClockType - <see cref="CdfCaptureClockType"/>
    ///     This parameter determines the type of clock that Event Tracing for Windows (ETW) should uses when inserting timestamps for events.
    ///     For more information about this value, see
    ///     <see href="http://msdn.microsoft.com/en-us/library/aa363735%28VS.85%29.aspx">Enabling Logging in Your Trace Session</see>.
    ///     </p>
    ///     Default Value: <see cref="CDF_CAPTURE_CLOCK_TYPE_HIGH_RESOLUTION"/>
    ///
    /// *   CdfAutoLog.Flags - <uint>
    ///     This parameter sets the EnableFlags for the CDF modules being utilized.
    ///     For more information about this value see
    ///     <see href="http://msdn.microsoft.com/en-us/library/aa364105.aspx">EnableFlags</see>.
    ///     </p>
    ///     Default Value: <c>-1</c>
    ///
    /// *   CdfAutoLog.BufferSize - <int>
    ///     This parameter determines the size of the buffer in KiloBytes.
    ///     For more information about this value, see
    ///     <see href="http://msdn.microsoft.com/en-us/library/aa363784.aspx">EVENT_TRACE_PROPERTIES.BufferSize</see>.
    ///     </p>
    ///     Default Value: <int>256</int> KBytes
    ///
    /// *   CdfAutoLog.MinimumBuffers - <int>
    ///     This parameter determines the minimum number of buffers that the Event Tracing for Windows (ETW) subsystem should use.
    ///     For more information about this value, see
    ///     <see href="http://msdn.microsoft.com/en-us/library/aa363784.aspx">EVENT_TRACE_PROPERTIES.MinimumBuffers</see>.
    ///     </p>
    ///     Default Value: <int>512</int>
    ///
    /// *   CdfAutoLog.MaximumBuffers - <int>
    ///     This parameter determines the maximum number of buffers that the Event Tracing for Windows (ETW) subsystem should use.
    ///     For more information about this value, see
    ///     <see href="http://msdn.microsoft.com/en-us/library/aa363784.aspx">EVENT_TRACE_PROPERTIES.MaximumBuffers</see>.
    ///     </p>
    ///     Default Value: <int>1024</int>
    ///
    /// *   CdfAutoLog.FlushTimer - <int>
    ///     This parameter determines how frequently Windows should flush the event trace data.
    ///     For more information about this value, see
    ///     <see href="http://msdn.microsoft.com/en-us/library/aa363784.aspx">EVENT_TRACE_PROPERTIES.FlushTimer</see>.
    ///     </p>
    ///     Default Value: <int>0</int>
    /// 
    /// *   CdfAutoLog.TraceModules - <string>
    ///     The parameter determines what trace modules are enabled in the session. Each module is a comma
    ///     separated list of module GUIDs. If this is unspecified then a specific set of known tracing
    ///     modules will be enabled.
    ///     </p>
    ///     Default Value: <see langword="null"/>
    ///
    /// *   CdfAutoLog.ValidateTraceModules - <bool>
    ///     The parameter determines what trace modules are validated that they exist.
    ///     </p>
    ///     Default Value: <bool>true</bool>
    ///
    /// *   CdfAutoLog.KnownViewerSessionNames - <string>
    ///     This parameter determines a set of session names that are used by external tools
    ///     to capture logs. The intent is that if these sessions are active, not to apply auto logging.
    ///     The value of these parameters is a comma separated list of session names.
    ///     </p>
    ///     Default Value: <see langword="null"/>
    ///
    /// For any value above that is not defined the default value will be used.
    /// ]]></format>
    /// </remarks>

    /// <example>
    /// This sample shows auto logging of CDF logs.
    ///
    ///     static void Main(string[] args)
    ///     {
    ///         using (CdfAutoLog.Start())
    ///         {
    ///             // Perform tasks
    ///         }
    ///     }
    /// </example>
    public sealed class CdfAutoLog : IDisposable
    {
        public const bool DefaultValidateTraceModules = true;

        /// <summary>
        /// Starts a new CdfAutoLog.
        /// </summary>
        /// <param name="traceProviders">
        /// A <see cref="IEnumerable&lt;ITraceProvider&gt;"/> of trace modules that
        /// will be used to map Trace Module names to ITraceProvider objects.
        /// If this value is <see langword="null"/> no additional trace module mappings
        /// will be performed.
        /// </param>
        /// <param name="sessionName">
        /// A <see cref="string"/> indicating the the name of the session.
        /// If this value is <see langword="null"/> the default session name for this process will be used.
        /// </param>
        /// <param name="traceModules">
        /// A <see cref="string[]"/> that contains a list of modules to trace. If this value is
        /// <see langword="null"/> the configuration application variable "CdfAutoLog.TraceModules" will be
        /// used to determine the modules that will be used. If that variable is <see langword="null"/> a set of
        /// known CDF trace modules will be used.
        /// </param>
        /// <param name="validateTraceModules">
        /// True if the application configuration variable CdfAutoLog.ValidateTraceModules should be used to
        /// determine if the module guids should be validated before being enabled in the trace capture session.
        /// If this value is false, or the application configuration variable is false, the modules will not be
        /// validated and the enablement of the modules may or may not
        /// succeed. The default value is <see cref="Nullable&lt;bool&gt;.Nullable<!-- -->"/> which indicates the configuration variable should be used.
        /// </param>
        /// <param name="captureOptions">
        /// A <see cref="CdfCaptureOptions"/> value that specifies optional parameters for the session.
        /// If this parameter is <see langword="null"/> the application configuration variables CdfAutoLog.*
        /// will be used to determine the proper logging behaviors. If those variable are <see langword="null"/>
        /// default behaviors will be used.
        /// </param>
        /// <param name="captureInMemoryOptions">
        /// A <see cref="CdfCaptureOptions"/> value that specifies optional parameters for an in-memory only session.
        /// If this value is <see langword="null"/> the application configuration variables CdfAutoLog.InMemory.*
        /// will be used to determine the proper logging behaviors. If those variable are <see langword="null"/>
        /// defaults behaviors will be used.
        /// </param>
        /// <param name="traceRecordHandler">
        /// A <see cref="ICdfCaptureTraceRecorldHandler"> that receives all of the CDF trace records.</see>
        /// The default value is <see langword="null"/>.
        /// </param>
        /// <param name="inMemoryTraceRecordHandler">
        /// A <see cref="ICdfCaptureTraceRecordHandler"> that receives all of the CDF trace records collected by the in-memory CDF session.</see>
        /// The default value is <see langword="null"/>.
        /// </param>
        /// <param name="reviewCaptureOptions">
        /// A function to allow the caller to modify the capture options.  This function will be called
        /// immediately before the trace start is invoked.  The parameter to the function will be
        /// the capture options to be used.  The return value of the function will be the capture options
        /// that will be supplied to the trace session.
        /// </param>
        /// <param name="reviewCaptureInMemoryOptions">
        /// A function to allow the caller to modify the capture in-memory options.  This function will be called
        /// immediately before the in-memory trace start is invoked.  The parameter to the function will be
        /// the capture in-memory options to be used.  The return value of the function will be the capture in-memory options
        /// that will be supplied to the trace session.
        /// </param>
        public static CdfAutoLog Start(
                IEnumerable<ITraceProvider> traceProviders = null,
                string sessionName = null,
                string[] traceModules = null,
                bool? validateTraceModules = null,
                CdfCaptureOptions captureOptions = null,
                CdfCaptureOptions captureInMemoryOptions = null,
                ICdfCaptureTraceRecordHandler traceRecordHandler = null,
                ICdfCaptureTraceRecordHandler inMemoryTraceRecordHandler = null,
                ReviewCaptureOptions reviewCaptureOptions = null,
                ReviewCaptureOptions reviewCaptureInMemoryOptions = null)
        {
            // The instance is created before InternalStart so that a partial start (for example
            // the file session started but the in-memory one failed) can be torn down by Dispose
            // before the exception is rethrown.
            var autoLog = new CdfAutoLog();
            try
            {
                // Any exception here, including the ArgumentException checks for PrivateInProc and
                // an empty module list, reaches the catch below and is rethrown after cleanup.
                autoLog.InternalStart(
                        traceProviders,
                        sessionName,
                        traceModules,
                        validateTraceModules,
                        captureOptions,
                        captureInMemoryOptions,
                        traceRecordHandler,
                        inMemoryTraceRecordHandler,
                        reviewCaptureOptions,
                        reviewCaptureInMemoryOptions);
                return autoLog;
            }
            catch
            {
                // Dispose tolerates null fields, so it is valid to call here even when neither
                // session was started.
                autoLog.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Holds the file or real-time session; stays null when auto logging is disabled, a known
        /// viewer session is running, or no modules were left to enable.
        /// </summary>
        private CdfCapture m_capture = null;
        /// <summary>
        /// Holds the in-memory session named after the main session with ".InMemoryTracing"
        /// appended; null when in-memory capture is off or suppressed.
        /// </summary>
        private CdfCapture m_captureInMemory = null;

        private CdfAutoLog()
        {
        }

        private void InternalStart(
                IEnumerable<ITraceProvider> traceProviders,
                string sessionName,
                string[] traceModules,
                bool? validateTraceModules = null,
                CdfCaptureOptions captureOptions = null,
                CdfCaptureOptions captureInMemoryOptions = null,
                ICdfCaptureTraceRecordHandler traceRecordHandler = null,
                ICdfCaptureTraceRecordHandler inMemoryTraceRecordHandler = null,
                ReviewCaptureOptions reviewCaptureOptions = null,
                ReviewCaptureOptions reviewCaptureInMemoryOptions = null
            )
        {
            // A null name takes the process default, and that same name is reused to find and stop
            // a leftover session from an earlier run.
            if (sessionName == null)
            {
                sessionName = CdfCapture.GetDefaultSessionName();
            }

            // Despite its name, this only records whether the sequence has at least one element;
            // only the first MoveNext is consumed, so a lazy sequence may be enumerated again
            // later.
            bool allProviders = false;
            if (traceProviders != null)
            {
                using (IEnumerator<ITraceProvider> providers = traceProviders.GetEnumerator())
                {
                    allProviders = providers.MoveNext();
                }
            }
            else
            {
                // An empty array lets the later foreach loops over traceProviders run without null
                // checks.
                traceProviders = new ITraceProvider[0];
            }

            //
            // Configure the capture options based upon the capture options
            //
            if (captureOptions == null)
            {
                //
                // Get the CdfAutoLog parameters based upon the configuration file
                //
                bool autoLogEnabled;
                // A missing key counts as enabled, but a present and unparsable value makes
                // TryParse yield false and disables auto logging.
                bool.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.Enabled"] ?? bool.TrueString, out autoLogEnabled);
                if (autoLogEnabled)
                {
                    captureOptions = new CdfCaptureOptions();

                    captureOptions.LogFileName = ConfigurationManager.AppSettings["CdfAutoLog.LogFileName"];

                    try
                    {
                        // Enum.Parse throws on a null or unknown value, so a missing key falls
                        // back to the default file mode through the catch.
                        captureOptions.FileMode = (CdfCaptureFileMode)Enum.Parse(typeof(CdfCaptureFileMode), ConfigurationManager.AppSettings["CdfAutoLog.FileMode"], true);
                    }
                    catch
                    {
                        captureOptions.FileMode = CdfCaptureOptions.DefaultFileMode;
                    }

                    bool value;
                    // AppendToExistingFile is only accepted with SequentialLog, so this setter can
                    // throw if FileMode was left at the circular default; that exception is not
                    // caught here and fails the start.
                    bool.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.AppendToExistingFile"] ?? false.ToString(), out value);
                    captureOptions.AppendToExistingFile = value;

                    int intValue;
                    // A value that fails to parse leaves intValue at 0, not the default; 0 is
                    // rejected by the MaximumFileSize setter unless FileMode is SequentialLog.
                    int.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.MaximumFileSize"] ?? CdfCaptureOptions.DefaultMaximumFileSize.ToString(), out intValue);
                    captureOptions.MaximumFileSize = intValue;

                    bool.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.PreAllocateFile"] ?? false.ToString(), out value);
                    captureOptions.PreAllocateFile = value;

                    bool.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.DelayOpenFile"] ?? false.ToString(), out value);
                    captureOptions.DelayOpenFile = value;

                    // PrivateInProc defaults to true only when at least one trace provider was
                    // supplied, matching the check further down that rejects PrivateInProc without
                    // providers.
                    bool.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.PrivateInProc"] ?? allProviders.ToString(), out value);
                    captureOptions.PrivateInProc = value;

                    try
                    {
                        // Parsed after AppendToExistingFile, so an explicit ClockType here
                        // overrides the SystemTime that the append setter forces.
                        captureOptions.ClockType = (CdfCaptureClockType)Enum.Parse(typeof(CdfCaptureClockType), ConfigurationManager.AppSettings["CdfAutoLog.ClockType"], true);
                    }
                    catch
                    {
                        captureOptions.ClockType = CdfCaptureOptions.DefaultClockType;
                    }

                    // Unparsable numeric settings all become 0 rather than their defaults, because
                    // TryParse writes 0 on failure.
                    int.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.Flags"] ?? CdfCaptureOptions.DefaultFlags.ToString(), out intValue);
                    captureOptions.Flags = intValue;

                    int.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.Level"] ?? CdfCaptureOptions.DefaultLevel.ToString(), out intValue);
                    captureOptions.Level = intValue;

                    int.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.BufferSize"] ?? CdfCaptureOptions.DefaultBufferSize.ToString(), out intValue);
                    captureOptions.BufferSize = intValue;

                    int.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.MinimumBuffers"] ?? CdfCaptureOptions.DefaultMinimumBuffers.ToString(), out intValue);
                    captureOptions.MinimumBuffers = intValue;

                    int.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.MaximumBuffers"] ?? CdfCaptureOptions.DefaultMaximumBuffers.ToString(), out intValue);
                    captureOptions.MaximumBuffers = intValue;

                    int.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.FlushTimer"] ?? CdfCaptureOptions.DefaultFlushTimer.ToString(), out intValue);
                    captureOptions.FlushTimer = intValue;
                }
            }

            if (captureOptions != null)
            {
                // Private in-proc mode filters the module list against the supplied providers, so
                // without providers nothing could be matched.
                if (!allProviders && captureOptions.PrivateInProc)
                {
                    throw new ArgumentException("PrivateInProc requires a list of trace modules.");
                }

                // A caller handler replaces any handler on the options and switches the session to
                // real-time mode when the log file mode is built.
                if (traceRecordHandler != null)
                {
                    captureOptions.TraceRecordHandler = traceRecordHandler;
                }
            }

            //
            // Configure the in-memory options based upon the configuration file
            //
            bool generateInMemoryLogs;
            // generateInMemoryLogs is set by TryParse on this path and forced true when the caller
            // supplies in-memory options.
            if (captureInMemoryOptions == null)
            {
                //
                // Get the CdfAutoLog parameters based upon the configuration file
                //
                bool.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.InMemory.Enabled"] ?? bool.TrueString, out generateInMemoryLogs);
                if (generateInMemoryLogs)
                {
                    captureInMemoryOptions = new CdfCaptureOptions();

                    captureInMemoryOptions.LogFileName = ConfigurationManager.AppSettings["CdfAutoLog.InMemory.LogFileName"];

                    try
                    {
                        captureInMemoryOptions.FileMode = (CdfCaptureFileMode)Enum.Parse(typeof(CdfCaptureFileMode), ConfigurationManager.AppSettings["CdfAutoLog.InMemory.FileMode"], true);
                    }
                    catch
                    {
                        captureInMemoryOptions.FileMode = CdfCaptureOptions.DefaultFileMode;
                    }

                    bool value;
                    bool.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.InMemory.AppendToExistingFile"] ?? false.ToString(), out value);
                    captureInMemoryOptions.AppendToExistingFile = value;

                    int intValue;
                    int.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.InMemory.MaximumFileSize"] ?? CdfCaptureOptions.DefaultMaximumFileSize.ToString(), out intValue);
                    captureInMemoryOptions.MaximumFileSize = intValue;

                    bool.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.InMemory.PreAllocateFile"] ?? false.ToString(), out value);
                    captureInMemoryOptions.PreAllocateFile = value;

                    bool.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.InMemory.DelayOpenFile"] ?? false.ToString(), out value);
                    captureInMemoryOptions.DelayOpenFile = value;

                    // Unlike the main session, private in-proc defaults to false here regardless
                    // of supplied providers.
                    bool.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.InMemory.PrivateInProc"] ?? false.ToString(), out value);
                    captureInMemoryOptions.PrivateInProc = value;

                    try
                    {
                        captureInMemoryOptions.ClockType = (CdfCaptureClockType)Enum.Parse(typeof(CdfCaptureClockType), ConfigurationManager.AppSettings["CdfAutoLog.InMemory.ClockType"], true);
                    }
                    catch
                    {
                        captureInMemoryOptions.ClockType = CdfCaptureOptions.DefaultClockType;
                    }

                    int.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.InMemory.Flags"] ?? CdfCaptureOptions.DefaultFlags.ToString(), out intValue);
                    captureInMemoryOptions.Flags = intValue;

                    int.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.InMemory.Level"] ?? CdfCaptureOptions.DefaultLevel.ToString(), out intValue);
                    captureInMemoryOptions.Level = intValue;

                    int.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.InMemory.BufferSize"] ?? CdfCaptureOptions.DefaultBufferSize.ToString(), out intValue);
                    captureInMemoryOptions.BufferSize = intValue;

                    int.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.InMemory.MinimumBuffers"] ?? CdfCaptureOptions.DefaultMinimumBuffers.ToString(), out intValue);
                    captureInMemoryOptions.MinimumBuffers = intValue;

                    int.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.InMemory.MaximumBuffers"] ?? CdfCaptureOptions.DefaultMaximumBuffers.ToString(), out intValue);
                    captureInMemoryOptions.MaximumBuffers = intValue;

                    int.TryParse(ConfigurationManager.AppSettings["CdfAutoLog.InMemory.FlushTimer"] ?? CdfCaptureOptions.DefaultFlushTimer.ToString(), out intValue);
                    captureInMemoryOptions.FlushTimer = intValue;
                }
            }
            else
            {
                generateInMemoryLogs = true;
            }

            //
            // Default the log file names
            //
            if (captureOptions != null && captureOptions.LogFileName == null)
            {
                captureOptions.LogFileName = sessionName + ".etl";
            }

            if (captureInMemoryOptions != null && captureInMemoryOptions.LogFileName == null)
            {
                if (captureOptions != null)
                {
                    // Example: a main file "logs\App.etl" gives "logs\App.InMemoryTracing.etl"; a
                    // bare "App.etl" has an empty directory and gives "App.InMemoryTracing.etl".
                    captureInMemoryOptions.LogFileName = Path.Combine(Path.GetDirectoryName(captureOptions.LogFileName), Path.GetFileNameWithoutExtension(captureOptions.LogFileName) + ".InMemoryTracing.etl");
                }
                else
                {
                    captureInMemoryOptions.LogFileName = sessionName + ".InMemoryTracing.etl";
                }
            }

            if (captureInMemoryOptions != null && inMemoryTraceRecordHandler != null)
            {
                captureInMemoryOptions.TraceRecordHandler = inMemoryTraceRecordHandler;
            }

            //
            // Stop the capture session if there is one.
            //
            string logFileName = null;
            // A session with the same name may still be running from an earlier process; it is
            // stopped so the new one can start under that name.
            using (CdfCapture capture = CdfCapture.TryGet(sessionName))
            {
                if (capture != null)
                {
                    logFileName = capture.LogFileName;
                    // The old file name is read before stopping so the file can be removed below.
                    capture.Stop();
                }
            }

            //
            // If the log file is specified and the AppendToExistingFile property
            // is not set remove the log file.
            //
            if (!string.IsNullOrEmpty(logFileName))
            {
                // The old file is kept only when the new session will append to it; with auto
                // logging disabled it is always removed.
                if (captureOptions == null || !captureOptions.AppendToExistingFile)
                {
                    try
                    {
                        // Deletion failures such as a locked or missing file are ignored so that
                        // starting a session never fails on cleanup.
                        File.Delete(logFileName);
                    }
                    catch
                    {
                    }
                }
            }

            //
            // Determine if we need to capture data
            //
            if (captureOptions != null)
            {
                // If an external viewer session from this list is running, both the file session
                // and the in-memory session are skipped.
                string knownViewers = ConfigurationManager.AppSettings["CdfAutoLog.KnownViewerSessionNames"];
                if (knownViewers != null)
                {
                    var knownViewerNames = knownViewers.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = knownViewerNames.Length - 1; i >= 0; i--)
                    {
                        // Each name is trimmed before lookup so that spaces after commas still
                        // match.
                        string knownViewerName = knownViewerNames[i] = knownViewerNames[i].Trim();
                        using (CdfCapture knownCapture = CdfCapture.TryGet(knownViewerName.Trim()))
                        {
                            if (knownCapture != null)
                            {
                                // Clearing captureOptions skips the module setup and session start
                                // below.
                                captureOptions = null;
                                generateInMemoryLogs = false;
                                break;
                            }
                        }
                    }
                }
            }

            if (captureOptions != null)
            {
                //
                // Get the trace modules that need to be captured
                //
                if (traceModules == null)
                {
                    // Interpret the trace modules
                    string configAppSetting = ConfigurationManager.AppSettings["CdfAutoLog.TraceModules"];
                    // With providers and no configured module list, the providers' own modules are
                    // used, excluding the in-memory module, which has its own session.
                    if (allProviders && configAppSetting == null)
                    {
                        var modules = new List<string>();
                        foreach (ITraceProvider provider in traceProviders)
                        {
                            if (provider.ModuleName != "Diagnostics.Tracing.InMemory")
                            {
                                modules.Add(provider.ModuleName);
                            }
                        }

                        traceModules = modules.ToArray();
                    }
                    else if (!allProviders || configAppSetting.Equals("*All*", StringComparison.OrdinalIgnoreCase))
                    {
                        var modules = new List<string>();
                        foreach (string module in CdfCapture.GetAllTraceModulesFromRegistry().Keys)
                        {
                            // The registry's in-memory module joins the main session only when the
                            // separate in-memory session will not run.
                            if (module != "Diagnostics.Tracing.InMemory" || !generateInMemoryLogs)
                            {
                                modules.Add(module);
                            }
                        }

                        traceModules = modules.ToArray();
                    }
                    else
                    {
                        traceModules = configAppSetting.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    }
                }

                if (!validateTraceModules.HasValue)
                {
                    // Only consulted when the caller passed null; the configured value, or true
                    // when missing, decides validation.
                    string configAppSetting = ConfigurationManager.AppSettings["CdfAutoLog.ValidateTraceModules"];
                    if (configAppSetting == null)
                    {
                        configAppSetting = DefaultValidateTraceModules.ToString();
                    }

                    bool value;
                    bool.TryParse(configAppSetting, out value);
                    validateTraceModules = value;
                }

                //
                // Allow the caller to review or modify the capture options.
                //
                if (reviewCaptureOptions != null)
                {
                    // The caller's result replaces the options, so returning null fails with a
                    // NullReferenceException below.
                    captureOptions = reviewCaptureOptions(captureOptions);
                }

                // Checked after review so an empty configured or provider list is reported clearly
                // rather than starting an empty session.
                if (traceModules.Length == 0)
                {
                    throw new ArgumentException("No trace modules to capture.");
                }

                for (int i = traceModules.Length - 1; i >= 0; i--)
                {
                    // Trimmed in place, which also alters an array the caller passed in.
                    traceModules[i] = traceModules[i].Trim();
                }

                // Case-insensitive lookup; for duplicate module names the first provider wins.
                var moduleLookup = new Dictionary<string, ITraceProvider>(StringComparer.OrdinalIgnoreCase);
                foreach (ITraceProvider provider in traceProviders)
                {
                    if (!moduleLookup.ContainsKey(provider.ModuleName))
                    {
                        moduleLookup.Add(provider.ModuleName, provider);
                    }
                }

                var modulesToEnable = new List<string>(traceModules.Length + 2);
                // The system trace module and the in-memory module are always enabled first when
                // their providers are CDF providers, whatever the requested list.
                if (typeof(CdfProvider).IsAssignableFrom(TraceModules.System.TraceProvider.GetType()))
                {
                    modulesToEnable.Add(TraceModules.System.TraceProvider.ModuleName);
                }

                if (typeof(CdfProvider).IsAssignableFrom(InMemoryTracing.TraceModule.TraceProvider.GetType()))
                {
                    modulesToEnable.Add("Diagnostics.Tracing.InMemory");
                }

                if (captureOptions.PrivateInProc)
                {
                    foreach (string module in traceModules)
                    {
                        ITraceProvider foundProvider;
                        // With validation off, a module missing from the providers is skipped
                        // rather than rejected.
                        if (!moduleLookup.TryGetValue(module, out foundProvider) && validateTraceModules.Value)
                        {
                            string warning = string.Format(CultureInfo.CurrentCulture, "TraceModule: \"{0}\" is missing from traceProviders", module);
                            throw new ArgumentException(warning);
                        }
                        else if (foundProvider != null && typeof(CdfProvider).IsAssignableFrom(foundProvider.GetType()))
                        {
                            modulesToEnable.Add(module);
                            // The entry is nulled to mark the module as enabled in this session; a
                            // null entry for the in-memory module later suppresses the separate
                            // in-memory session.
                            moduleLookup[module] = null;
                        }
                    }
                }
                else
                {
                    // Without private in-proc every requested module is enabled, whether or not a
                    // provider was supplied for it.
                    foreach (string module in traceModules)
                    {
                        modulesToEnable.Add(module);
                    }
                }

                //
                // Create the new log file.
                //
                m_capture = CdfCapture.Start(sessionName, captureOptions);

                //
                // Enable the modules to enable
                //
                if (modulesToEnable.Count > 0)
                {
                    string[] traceModulesToEnable = modulesToEnable.ToArray();
                    using (TraceModules.System.TraceEntryExit(
                                "CdfAutoLog.InternalStart - Enabling {0} trace modules:", traceModulesToEnable.Length))
                    {
                        foreach (string module in traceModulesToEnable)
                        {
                            TraceModules.System.TraceInformation(module);
                        }
                    }

                    m_capture.EnableModules(validateTraceModules.Value, traceModulesToEnable);
                }
                else
                {
                    // With nothing to enable, the session is closed and its empty log file removed
                    // so no useless file is left.
                    string logFile = m_capture.LogFileName;
                    m_capture.Dispose();
                    m_capture = null;

                    try
                    {
                        File.Delete(logFile);
                    }
                    catch
                    {
                    }
                }

                ITraceProvider traceProvider;
                // TryGetValue succeeding with a null value means the in-memory module was enabled
                // in the main session, so a second in-memory session would duplicate it.
                if (moduleLookup.TryGetValue("Diagnostics.Tracing.InMemory", out traceProvider) &&
                    traceProvider == null)
                {
                    generateInMemoryLogs = false;
                }
            }

            //
            // Delete the in-memory log file, if any.
            //
            logFileName = null;
            // Like the main session, a leftover in-memory session with the derived name is stopped
            // and its file removed, with no append option.
            using (CdfCapture capture = CdfCapture.TryGet(sessionName + ".InMemoryTracing"))
            {
                if (capture != null)
                {
                    logFileName = capture.LogFileName;
                    capture.Stop();
                }
            }

            //
            // If the log file is specified remove the log file.
            //
            if (!string.IsNullOrEmpty(logFileName))
            {
                try
                {
                    File.Delete(logFileName);
                }
                catch
                {
                }
            }

            //
            // Create the in-memory capture and enable it.
            //
            if (generateInMemoryLogs &&
                InMemoryTracing.TraceModule.TraceProvider is CdfProvider)
            {
                // The review callback runs only when the in-memory session will actually start.
                if (reviewCaptureInMemoryOptions != null)
                {
                    captureInMemoryOptions = reviewCaptureInMemoryOptions(captureInMemoryOptions);
                }

                // Create the new log file.
                m_captureInMemory = CdfCapture.Start(sessionName + ".InMemoryTracing", captureInMemoryOptions);

                // Enable the module.
                m_captureInMemory.EnableModules("d69f5129-ac3b-5800-fbf9-570be5f6f5cd");
            }
            else
            {
                // When no in-memory session starts, any stale file at its planned path is removed;
                // deletion errors are ignored.
                if (captureInMemoryOptions != null)
                {
                    try
                    {
                        File.Delete(captureInMemoryOptions.LogFileName);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The in-memory session is stopped before the main one; each failure is traced and the
        /// field is left set so a later Dispose retries it.
        /// </summary>
        public void Dispose()
        {
            if (m_captureInMemory != null)
            {
                try
                {
                    m_captureInMemory.Dispose();
                    m_captureInMemory = null;
                }
                catch (Exception ex)
                {
                    TraceModules.System.TraceError(ex.ToString());
                }
            }

            if (m_capture != null)
            {
                try
                {
                    m_capture.Dispose();
                    m_capture = null;
                }
                catch (Exception ex)
                {
                    TraceModules.System.TraceError(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Null when no file or real-time session was started.
        /// </summary>
        public CdfCapture Capture
        {
            get { return m_capture; }
        }

        public CdfCapture CaptureInMemory
        {
            get { return m_captureInMemory; }
        }
    }
}

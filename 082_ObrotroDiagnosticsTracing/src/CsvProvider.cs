/*
 * Writes trace records as comma-separated rows to a rolling log file whose file handling comes
 * from LogFileProvider. Records arrive by three routes: the Trace* methods, the trace listener
 * pipeline through ListenerWrite, and records replayed from in-memory or CDF capture. All three
 * end in the ten-argument Write, which builds one row in the column order of c_fileHeader. That
 * method appends the row under the optional write mutex and starts a new file once the stream
 * reaches the size limit. Each new file begins with the header row.
 */
using System;
using System.Configuration; // To reference ConfigurationManager in System.Configuration.dll
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Text;
using System.Threading;

using Microsoft.Win32;

namespace Obrotro.Diagnostics.Tracing
{
    public class CsvProvider : LogFileProvider, ITraceProvider, ITraceProviderInfo, IHaveInMemoryTracingRecordWriter, ICdfCaptureTraceRecordHandler
    {
        #region ITraceProvider interface

        /// <summary>
        /// Each Trace* pair maps to a fixed category string passed as the Class column; format
        /// overloads use string.Format with a null provider, so current-culture formatting applies.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string message) { Write("Verbose", message); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string format, params object[] args) { Write("Verbose", string.Format(null, format, args)); }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string message) { Write("Information", message); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string format, params object[] args) { Write("Information", string.Format(null, format, args)); }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string message) { Write("Warning", message); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string format, params object[] args) { Write("Warning", string.Format(null, format, args)); }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string message) { Write("Error", message); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string format, params object[] args) { Write("Error", string.Format(null, format, args)); }

        /// <summary>
        /// With no argument, CallerMemberName fills in the calling method's name, so a bare
        /// TraceEntryExit() logs which member was entered or exited.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit([CallerMemberName] string message = "") { Write("EntryExit", message); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit(string format, params object[] args) { Write("EntryExit", string.Format(null, format, args)); }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string message) { Write("Performance", message); }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string format, params object[] args) { Write("Performance", string.Format(null, format, args)); }

        #endregion

        #region IHaveInMemoryTracingRecordWriter

        /// <summary>
        /// Each call returns a new writer that borrows this provider's module name until it is
        /// disposed.
        /// </summary>
        public override IInMemoryTracingRecordWriter GetRecordWriter()
        {
            return new InMemoryTracingRecordWriter(this);
        }

        /// <summary>
        /// While it is alive, it changes the provider's shared m_moduleName, so callers must
        /// dispose it to put the module name back.
        /// </summary>
        sealed class InMemoryTracingRecordWriter : IInMemoryTracingRecordWriter
        {
            CsvProvider m_provider;
            string m_moduleName;

            public InMemoryTracingRecordWriter(CsvProvider provider)
            {
                m_provider = provider;
                // Snapshot of the provider's module name at creation, restored in Dispose.
                this.m_moduleName = this.m_provider.m_moduleName;
            }

            public void WriteRecord(InMemoryTracingRecord traceRecord)
            {
                // The record's module replaces the provider's module name, so plain
                // Write(category, message) calls made before Dispose are tagged with the last
                // replayed record's module.
                m_provider.m_moduleName = traceRecord.Provider.ModuleName;
                // Replayed rows carry sequence 0 and level 0 rather than drawing from s_sequence;
                // Args null means Message is written as is, otherwise it is used as a format
                // string.
                m_provider.Write(
                    0L,                         // sequence
                    traceRecord.Timestamp,      // localTime
                    traceRecord.LogicalProcessorNumber,
                    traceRecord.ThreadId,
                    s_processId,                // processId
                    InMemoryTracing.CurrentSessionId, // sessionId
                    traceRecord.Provider.ModuleName,  // moduleName
                    0,                          // level
                    traceRecord.Category.Name,
                    traceRecord.Args == null ? traceRecord.Message : string.Format(null, traceRecord.Message, traceRecord.Args));
            }

            public void Dispose()
            {
                m_provider.m_moduleName = this.m_moduleName;
            }
        }

        #endregion

        #region ICdfCaptureTraceRecordHandler

        /// <summary>
        /// CDF records keep their own trace number and level; the capture time is converted to
        /// local time to match the Time column of live rows.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void OnHandleRecord(CdfTraceRecord traceRecord)
        {
            Write(
                traceRecord.m_traceNumber,      // sequence
                traceRecord.m_time.ToLocalTime(), // localTime
                traceRecord.m_cpu,
                traceRecord.m_threadId,
                traceRecord.m_processId.ToString((IFormatProvider)null), // processId
                traceRecord.m_sessionId,
                traceRecord.m_moduleName,
                traceRecord.m_level,
                traceRecord.m_class.ToString(),
                traceRecord.m_message
            );
        }

        #endregion

        #region statics

        protected override string DefaultFileExtension { get { return ".csv"; } }

        /// <summary>
        /// Returns the already registered listener of that name if there is one, ignoring the other
        /// arguments; that cast throws if the name belongs to a listener of another type.
        /// </summary>
        public static CsvProvider Create(string name,
            string baseFileName = null,
            bool? appendMode = null,
            int? sizeLimit = null,
            int? trailCount = null)
        {
            CtxTraceListener ctxListener;
            if (CtxTraceListener.LookupInstance(name, out ctxListener))
            {
                return (CsvProvider)ctxListener;
            }

            var provider = new CsvProvider(name);
            // The callback answers attribute lookups from the optional arguments, matched
            // case-insensitively; null means "not supplied". For example, sizeLimit 1048576 is
            // answered as "1048576", and appendMode true as "True".
            provider.InitializeProvider((obj, key) =>
            {
                if (BaseFilenameAttribute.Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    return baseFileName;
                }
                else if (AppendModeAttribute.Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    if (appendMode == null) return null;
                    return appendMode.Value.ToString();
                }
                else if (SizeLimitAttribute.Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    if (sizeLimit == null) return null;
                    return sizeLimit.Value.ToString((IFormatProvider)null);
                }
                else if (TrailCountAttribute.Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    if (trailCount == null) return null;
                    return trailCount.Value.ToString((IFormatProvider)null);
                }
                else
                {
                    return null;
                }
            }, false);

            return provider;
        }

        #endregion

        #region Construction Methods

        public CsvProvider() : base() { }
        public CsvProvider(string name) : base(name) { }

        #endregion

        #region Shared Types

        /// <summary>
        /// Fourteen columns; Src, Line, Function and Comments are always written empty.
        /// </summary>
        internal const string c_fileHeader = "#,CPU,Time,Thread ID,Process ID,Session ID,Module,Src,Line,Function,Level,Class,Message,Comments";

        /// <summary>
        /// One counter for every CsvProvider in the process, so sequence numbers interleave across
        /// instances.
        /// </summary>
        static int s_sequence = 0;

        #endregion

        #region ListenerApis

        public override void ListenerWrite(TraceEventCache eventCache, string source, TraceCategory traceCategory, string message)
        {
            // Initialization must run before the first write so the stream and settings exist.
            InitializeListenerIfNeeded();
            this.Write(traceCategory, message);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public unsafe void Write(string traceCategory, string message)
        {
            InMemoryTracingRecord.NativeMethods.PROCESSOR_NUMBER cpu;
            InMemoryTracingRecord.NativeMethods.GetCurrentProcessorNumberEx(&cpu);

            // Interlocked.Increment keeps numbers unique across threads; after int.MaxValue it
            // wraps to int.MinValue, which the uint cast turns into 2147483648.
            Write(
                (uint)Interlocked.Increment(ref s_sequence),        // sequence
                DateTime.Now,       // localTime
                (int)cpu.Number,    // cpu
                InMemoryTracingRecord.NativeMethods.GetCurrentThreadId(),
                s_processId,        // processId
                InMemoryTracing.CurrentSessionId,
                m_moduleName,
                0,                  // level
                traceCategory,      // traceCategory
                message);           // formatedMessage
        }

        #endregion

        /// <summary>
        /// Builds the row, then writes it, rolls the file over when needed, and reports failures
        /// through TraceModules.System instead of throwing to the caller.
        /// </summary>
        public void Write(
            long sequence,      // traceNumber
            DateTime localTime, // time - local time
            int processorNumber,// logical processor id - cpu
            int threadId,
            string processId,
            int sessionId,
            string moduleName,
            int level,
            string traceCategory, // class
            string message)     // formatedMessage
        {
            try
            {
                // Build the trace record
                // "#,CPU,Time,Thread ID,Process ID,Session ID,Module,Src,Line,Function,Level,Class,Message,Comments";
                var sb = new StringBuilder();

                // sequence
                sb.Append(sequence.ToString((IFormatProvider)null));
                sb.Append(',');

                // processor ID
                sb.Append(processorNumber.ToString((IFormatProvider)null));
                sb.Append(',');

                // localTime
                sb.Append(localTime.ToString("yyyy/MM/dd HH:mm:ss.fffff", null));
                sb.Append(',');
               
                // threadId
                sb.Append(threadId.ToString((IFormatProvider)null));
                sb.Append(',');

                // processId
                sb.Append(processId);
                sb.Append(',');

                // sessionId
                sb.Append(sessionId.ToString((IFormatProvider)null));
                sb.Append(',');

                // moduleName
                sb.Append(moduleName);
                sb.Append(',');                       

                // Src,Line,Function
                sb.Append(',');
                sb.Append(',');
                sb.Append(',');

                // level
                sb.Append(level);
                sb.Append(',');

                // class/traceCategory
                sb.Append(traceCategory);
                sb.Append(',');

                // Message
                sb.Append("\"");
                sb.Append(message.Replace("\"", "\"\""));
                sb.Append("\",");

                // Comments
                sb.Append(Environment.NewLine);

                var buf = s_encoding.GetBytes(sb.ToString());

                // Having a mutex means other writers may share the file, so the stream is moved to
                // the end after acquiring it so rows they appended are not overwritten.
                if (null != m_writeMutex)
                {
                    m_writeMutex.WaitOne();
                    m_stream.Seek(0, SeekOrigin.End);
                }

                m_stream.Write(buf, 0, buf.Length);

                // The check runs after the write, so the row that reaches the limit stays in the
                // old file. For example, with a limit of 1000 and a stream at 990, a 30-byte row
                // ends at 1020 and the next row goes to the new file.
                if (m_stream.Length >= m_sizeLimit)
                {
                    StartNewFile(isInit: false);
                }
            }
            catch (IOException ex)
            {
                // HandleIOException gets the first chance at I/O errors; only errors it reports as
                // unhandled are traced.
                if (!HandleIOException(ex))
                {
                    TraceModules.System.TraceError(ex.ToString());
                }
            }
            catch (Exception ex)
            {
                TraceModules.System.TraceError(ex.ToString());
            }
            finally
            {
                // Flush and release sit in separate try blocks so a failed flush still releases
                // the mutex.
                if (null != m_writeMutex)
                {
                    try { m_stream.Flush(); }
                    catch (Exception ex) { TraceModules.System.TraceError(ex.ToString()); }

                    try { m_writeMutex.ReleaseMutex(); }
                    catch (Exception ex) { TraceModules.System.TraceError(ex.ToString()); }
                }
            }
        }

        /// <summary>
        /// The header is written only when the base reports that a new file was created, so
        /// appending to an existing file does not repeat it.
        /// </summary>
        protected override bool StartNewFile(bool isInit)
        {
            bool fileCreated = base.StartNewFile(isInit);
            if (fileCreated)
            {
                var buf = s_encoding.GetBytes(c_fileHeader + Environment.NewLine);
                m_stream.Write(buf, 0, buf.Length);
                m_stream.Flush();
            }

            return fileCreated;
        }
    }
}

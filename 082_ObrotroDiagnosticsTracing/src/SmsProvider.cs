/*
 * Writes trace lines to a log file in a markup format that wraps each message in LOG markers,
 * followed by attributes for time, date, component, type code, thread and file. The Trace helpers,
 * ListenerWrite and the in-memory record writer all end in Write. Write formats the line, encodes
 * it, appends it to the stream under an optional mutex, and starts a new file once the size limit
 * is reached. The category-to-code table and the time-zone suffix are computed once in the static
 * constructor. Failures are reported to the System trace module instead of being thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// Trace provider writing to a log file in the CM SMS format.
    /// </summary>
    public class SmsProvider : LogFileProvider, ITraceProvider, ITraceProviderInfo, IHaveInMemoryTracingRecordWriter
    {
        /// <summary>
        /// These are the values written in the type attribute. Error is 3, warning is 2, and every
        /// other category is written as 1.
        /// </summary>
        const string SmsCodeError = "3";
        const string SmsCodeWarning = "2";
        const string SmsCodeInformation = "1";
        /// <summary>
        /// The table is indexed by TraceCategory.Index and sized by TraceCategory.Count. It is
        /// filled by Mapping.Init in the static constructor, which runs after this initializer has
        /// allocated the array.
        /// </summary>
        static readonly string[] SmsCodes = new string[TraceCategory.Count];
        static readonly string s_timeZoneBias;

        /// <summary>
        /// {1} and {3} receive the same DateTime, and {2} receives the bias string. {7} lands in
        /// the file attribute and holds the context computed in Write, while the context attribute
        /// is always written empty.
        /// </summary>
        static readonly string LineFormat = "<![LOG[{0}]LOG]!>" +
            @"<time=""{1:HH:mm:ss.fff}{2:0000}"" " +
            @"date=""{3:MM-dd-yyyy}"" " +
            @"component=""{4}"" " +
            @"context="""" " +
            @"type=""{5}"" " +
            @"thread=""{6}"" " +
            @"file=""{7}"">" + Environment.NewLine;

        /// <summary>
        /// The helpers choose the type code directly rather than through SmsCodes. Verbose,
        /// entry/exit and performance messages are all written as code 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string message)
        {
            // When m_componentName is null, Write puts the module name into the component
            // attribute and the process id into the file attribute.
            Write(this.m_componentName, this.m_moduleName, SmsCodeInformation, message, NativeMethods.GetCurrentThreadId());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string format, params object[] args)
        {
            Write(this.m_componentName, this.m_moduleName, SmsCodeInformation, string.Format(null, format, args), NativeMethods.GetCurrentThreadId());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string message)
        {
            Write(this.m_componentName, this.m_moduleName, SmsCodeInformation, message, NativeMethods.GetCurrentThreadId());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string format, params object[] args)
        {
            Write(this.m_componentName, this.m_moduleName, SmsCodeInformation, string.Format(null, format, args), NativeMethods.GetCurrentThreadId());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string message)
        {
            Write(this.m_componentName, this.m_moduleName, SmsCodeWarning, message, NativeMethods.GetCurrentThreadId());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string format, params object[] args)
        {
            Write(this.m_componentName, this.m_moduleName, SmsCodeWarning, string.Format(null, format, args), NativeMethods.GetCurrentThreadId());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string message)
        {
            Write(this.m_componentName, this.m_moduleName, SmsCodeError, message, NativeMethods.GetCurrentThreadId());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string format, params object[] args)
        {
            Write(this.m_componentName, this.m_moduleName, SmsCodeError, string.Format(null, format, args), NativeMethods.GetCurrentThreadId());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit([System.Runtime.CompilerServices.CallerMemberName]string message = "")
        {
            Write(this.m_componentName, this.m_moduleName, SmsCodeInformation, message, NativeMethods.GetCurrentThreadId());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit(string format, params object[] args)
        {
            Write(this.m_componentName, this.m_moduleName, SmsCodeInformation, string.Format(null, format, args), NativeMethods.GetCurrentThreadId());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string message)
        {
            Write(this.m_componentName, this.m_moduleName, SmsCodeInformation, message, NativeMethods.GetCurrentThreadId());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string format, params object[] args)
        {
            Write(this.m_componentName, this.m_moduleName, SmsCodeInformation, string.Format(null, format, args), NativeMethods.GetCurrentThreadId());
        }

        /// <summary>
        /// Buffered in-memory records are replayed through this provider's Write method.
        /// </summary>
        public override IInMemoryTracingRecordWriter GetRecordWriter()
        {
            return new InMemoryTracingRecordWriter(this);
        }

        /// <summary>
        /// The settings callback answers the four file attributes from the arguments, matched
        /// case-insensitively, and returns null for any argument that was omitted. The boolean is
        /// formatted as True or False, and the integers are formatted with a null provider.
        /// </summary>
        public static SmsProvider Create(string name, string baseFileName = null, bool? appendMode = null, int? sizeLimit = null, int? trailCount = null)
        {
            CtxTraceListener cachedInstance;
            if (CtxTraceListener.LookupInstance(name, out cachedInstance))
            {
                return (SmsProvider)cachedInstance;
            }
            else
            {
                var provider = new SmsProvider(name);
                provider.InitializeProvider((context, key) =>
                {
                    if (BaseFilenameAttribute.Equals(key, StringComparison.OrdinalIgnoreCase)) return baseFileName;
                    if (AppendModeAttribute.Equals(key, StringComparison.OrdinalIgnoreCase)) return appendMode == null ? (string)null : appendMode.Value.ToString();
                    if (SizeLimitAttribute.Equals(key, StringComparison.OrdinalIgnoreCase)) return sizeLimit == null ? (string)null : sizeLimit.Value.ToString((IFormatProvider)null);
                    if (TrailCountAttribute.Equals(key, StringComparison.OrdinalIgnoreCase)) return trailCount == null ? (string)null : trailCount.Value.ToString((IFormatProvider)null);
                    return null;
                }, false);
                return provider;
            }
        }

        /// <summary>
        /// Runs once before first use. It fixes the time-zone suffix written on every line and
        /// fills the type-code table.
        /// </summary>
        static SmsProvider()
        {
            NativeMethods.TIME_ZONE_INFORMATION tzi;
            // When the call returns 0, the Win32 error is traced and the suffix falls back to
            // "+000".
            if (NativeMethods.GetTimeZoneInformation(out tzi) == 0)
            {
                Trace.TraceError(new Win32Exception().ToString());
                s_timeZoneBias = "+000";
            }
            else
            {
                // Bias is in minutes, and a sign is added when missing. For example, 300 gives
                // "+300", 0 gives "+0", and -60 stays "-60". The line format inserts the resulting
                // string as is.
                s_timeZoneBias = tzi.Bias.ToString("G", null);
                if (s_timeZoneBias[0] != '-') s_timeZoneBias = '+' + s_timeZoneBias;
            }

            // This must run here, after SmsCodes has been allocated by its field initializer.
            Mapping.Init();
        }

        public SmsProvider()
        {
        }

        public SmsProvider(string name)
            : base(name)
        {
        }

        /// <summary>
        /// The code is looked up by category index. Categories built with the public name-only
        /// constructor carry InformationIndex, so they are written as code 1.
        /// </summary>
        public override void ListenerWrite(TraceEventCache eventCache, string source, TraceCategory traceCategory, string message)
        {
            InitializeListenerIfNeeded();
            Write(m_componentName, source, SmsCodes[traceCategory.Index], message, NativeMethods.GetCurrentThreadId());
        }

        public void Write(string componentName, string source, string smsCode, string message, int currentThreadId)
        {
            try
            {
                // NUL characters become spaces. A null message throws here and is reported by the
                // general catch below.
                message = message.Replace('\0', ' ');
                var now = DateTime.Now;

                // determine component and context (process id)
                string context;
                // With a component name, the component attribute gets that name and the file
                // attribute gets the source. For example, component "X" with source "ModA" writes
                // component "X" and file "ModA". Without a component name, the source becomes the
                // component and the file attribute gets the process id.
                if (componentName != null)
                {
                    context = source;
                    source = componentName;
                }
                else
                {
                    context = LogFileProvider.s_processId;
                }

                string line = string.Format(null, LineFormat, message, now, s_timeZoneBias, now, source, smsCode, currentThreadId, context);

                var bytes = LogFileProvider.s_encoding.GetBytes(line);

                // When a write mutex exists, the write waits for it and then seeks to the end, so
                // the bytes are appended after anything written to the stream since this writer
                // last used it.
                if (m_writeMutex != null)
                {
                    m_writeMutex.WaitOne();
                    m_stream.Seek(0, SeekOrigin.End);
                }

                m_stream.Write(bytes, 0, bytes.Length);

                // Once the stream length reaches m_sizeLimit, a new file is started right after
                // the line that crossed the limit.
                if (m_stream.Length >= m_sizeLimit)
                {
                    StartNewFile(false);
                }
            }
            catch (IOException e)
            {
                // I/O errors are first offered to HandleIOException. Only the ones it does not
                // handle are reported.
                if (!HandleIOException(e))
                {
                    TraceModules.System.TraceError(e.ToString());
                }
            }
            catch (Exception e)
            {
                TraceModules.System.TraceError(e.ToString());
            }
            finally
            {
                // Flush and release run only when a mutex exists. Each has its own try, so a
                // failed flush still releases the mutex.
                if (m_writeMutex != null)
                {
                    try { m_stream.Flush(); } catch (Exception e) { TraceModules.System.TraceError(e.ToString()); }
                    try { m_writeMutex.ReleaseMutex(); } catch (Exception e) { TraceModules.System.TraceError(e.ToString()); }
                }
            }
        }

        /// <summary>
        /// Adapts buffered in-memory records to this provider's Write method.
        /// </summary>
        sealed class InMemoryTracingRecordWriter : IInMemoryTracingRecordWriter
        {
            SmsProvider m_provider;

            public InMemoryTracingRecordWriter(SmsProvider provider)
            {
                m_provider = provider;
            }

            public void WriteRecord(InMemoryTracingRecord traceRecord)
            {
                // A null component name is passed, so the record's module name becomes the
                // component and the process id becomes the file attribute. The message is
                // formatted only when Args is non-null, so a message with braces and no arguments
                // is written verbatim.
                m_provider.Write(null, traceRecord.Provider.ModuleName, SmsCodes[traceRecord.Category.Index],
                    traceRecord.Args == null ? traceRecord.Message : string.Format(null, traceRecord.Message, traceRecord.Args), traceRecord.ThreadId);
            }

            public void Dispose()
            {
                // No-op
            }
        }

        /// <summary>
        /// Assigns a code to every category index from 0 to 11. Critical shares code 3 with Error.
        /// </summary>
        static class Mapping
        {
            public static void Init()
            {
                SmsCodes[TraceCategory.CriticalIndex] = SmsCodeError;
                SmsCodes[TraceCategory.ErrorIndex] = SmsCodeError;
                SmsCodes[TraceCategory.WarningIndex] = SmsCodeWarning;
                SmsCodes[TraceCategory.InformationIndex] = SmsCodeInformation;
                SmsCodes[TraceCategory.VerboseIndex] = SmsCodeInformation;
                SmsCodes[TraceCategory.StartIndex] = SmsCodeInformation;
                SmsCodes[TraceCategory.StopIndex] = SmsCodeInformation;
                SmsCodes[TraceCategory.SuspendIndex] = SmsCodeInformation;
                SmsCodes[TraceCategory.ResumeIndex] = SmsCodeInformation;
                SmsCodes[TraceCategory.TransferIndex] = SmsCodeInformation;
                SmsCodes[TraceCategory.PerformanceIndex] = SmsCodeInformation;
                SmsCodes[TraceCategory.EntryExitIndex] = SmsCodeInformation;
            }
        }

        /// <summary>
        /// Holds the P/Invoke declarations used for the time-zone bias and thread ids.
        /// </summary>
        [SuppressUnmanagedCodeSecurity]
        private class NativeMethods
        {
            public const uint TIME_ZONE_ID_UNKNOWN = 0;
            public const uint TIME_ZONE_ID_STANDARD = 1;
            public const uint TIME_ZONE_ID_DAYLIGHT = 2;

            /// <summary>
            /// The sequential layout and the 32-character inline name fields mirror the Win32
            /// TIME_ZONE_INFORMATION structure, so the call can fill it in directly.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct TIME_ZONE_INFORMATION
            {
                [MarshalAs(UnmanagedType.I4)]
                public int Bias;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                public string StandardName;
                public SYSTEMTIME StandardDate;
                [MarshalAs(UnmanagedType.I4)]
                public int StandardBias;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                public string DaylightName;
                public SYSTEMTIME DaylightDate;
                [MarshalAs(UnmanagedType.I4)]
                public int DaylightBias;
            }


            public struct SYSTEMTIME
            {
                public ushort wYear;
                public ushort wMonth;
                public ushort wDayOfWeek;
                public ushort wDay;
                public ushort wHour;
                public ushort wMinute;
                public ushort wSecond;
                public ushort wMilliseconds;
            }

            [DllImport("kernel32.dll")]
            public static extern uint GetTimeZoneInformation(out TIME_ZONE_INFORMATION lpTimeZoneInformation);

            /// <summary>
            /// Returns the operating-system thread id, not the managed thread id. That id is
            /// written in the thread attribute.
            /// </summary>
            [DllImport("kernel32.dll")]
            public static extern int GetCurrentThreadId();
        }
    }
}

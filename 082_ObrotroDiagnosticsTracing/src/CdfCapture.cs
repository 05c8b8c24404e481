using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Microsoft.Win32;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// A CDF capture session: an Event Tracing for Windows (ETW) logger session that records the
    /// enabled trace modules to a log file, or hands each record to a
    /// <see cref="ICdfCaptureTraceRecordHandler"/> in real time.
    /// </summary>
    /// <remarks>
    /// A session started here is stopped by <see cref="Dispose"/>; one found by <see cref="TryGet"/>
    /// belongs to someone else and is only stopped by an explicit <see cref="Stop"/>.
    /// </remarks>
    public sealed class CdfCapture : IDisposable
    {
        private const uint ERROR_WMI_INSTANCE_NOT_FOUND = 4201;

        private readonly string m_sessionName;
        private readonly string m_logFileName;
        private readonly ulong m_sessionHandle;
        private readonly bool m_ownsSession;
        private readonly int m_flags;
        private readonly int m_level;
        private bool m_stopped;

        private ICdfCaptureTraceRecordHandler m_traceRecordHandler;
        private NativeMethods.EventTraceEventCallback m_eventCallback;
        private OpenTraceHandle m_traceHandle;
        private Thread m_consumer;
        private int m_traceNumber;

        private CdfCapture(string sessionName, ulong sessionHandle, string logFileName, bool ownsSession, int flags, int level)
        {
            m_sessionName = sessionName;
            m_sessionHandle = sessionHandle;
            m_logFileName = logFileName;
            m_ownsSession = ownsSession;
            m_flags = flags;
            m_level = level;
        }

        public string SessionName
        {
            get { return m_sessionName; }
        }

        /// <summary>
        /// Null for a real-time session.
        /// </summary>
        public string LogFileName
        {
            get { return m_logFileName; }
        }

        /// <summary>
        /// The session name of this program: the same on every run, so a run can find and stop the
        /// session an earlier run left behind.
        /// </summary>
        public static string GetDefaultSessionName()
        {
            return Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
        }

        /// <summary>
        /// The trace modules installed on this machine, module name to module GUID.
        /// </summary>
        public static Dictionary<string, string> GetAllTraceModulesFromRegistry()
        {
            var modules = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            using (RegistryKey modulesKey = Registry.LocalMachine.OpenSubKey(CdfProvider.CdfRegTracingModules))
            {
                if (modulesKey == null)
                {
                    return modules;
                }

                foreach (string name in modulesKey.GetSubKeyNames())
                {
                    using (RegistryKey moduleKey = modulesKey.OpenSubKey(name))
                    {
                        var guid = moduleKey == null ? null : moduleKey.GetValue(CdfProvider.CdfGuid) as string;
                        if (!string.IsNullOrEmpty(guid))
                        {
                            modules[name] = guid;
                        }
                    }
                }
            }

            return modules;
        }

        /// <summary>
        /// Returns the running session of that name, or null when there is none.
        /// </summary>
        public static unsafe CdfCapture TryGet(string sessionName)
        {
            NativeMethods.EVENT_TRACE_PROPERTIES* properties;
            using (AllocateProperties(out properties))
            {
                uint result = NativeMethods.ControlTrace(0, sessionName, properties, NativeMethods.EVENT_TRACE_CONTROL_QUERY);
                if (result == ERROR_WMI_INSTANCE_NOT_FOUND)
                {
                    return null;
                }

                if (result != 0)
                {
                    throw new Win32Exception((int)result);
                }

                string logFileName = new string((char*)((byte*)properties + properties->LogFileNameOffset));
                return new CdfCapture(
                    sessionName,
                    properties->Wnode.HistoricalContext,
                    logFileName.Length == 0 ? null : logFileName,
                    false,
                    CdfCaptureOptions.DefaultFlags,
                    CdfCaptureOptions.DefaultLevel);
            }
        }

        /// <summary>
        /// Starts a new session; the options become read-only.
        /// </summary>
        public static unsafe CdfCapture Start(string sessionName, CdfCaptureOptions captureOptions)
        {
            if (string.IsNullOrEmpty(sessionName))
            {
                throw new ArgumentNullException("sessionName");
            }

            if (captureOptions == null)
            {
                captureOptions = new CdfCaptureOptions();
            }

            captureOptions.m_isReadOnly = true;
            ICdfCaptureTraceRecordHandler handler = captureOptions.TraceRecordHandler;
            string logFileName = handler != null ? null : Path.GetFullPath(captureOptions.LogFileName ?? sessionName + ".etl");

            NativeMethods.EVENT_TRACE_PROPERTIES* properties;
            using (AllocateProperties(out properties))
            {
                properties->Wnode.Flags = NativeMethods.WNODE_FLAG_TRACED_GUID;
                properties->Wnode.ClientContext = (uint)captureOptions.ClockType;
                properties->BufferSize = (uint)captureOptions.BufferSize;
                properties->MinimumBuffers = (uint)captureOptions.MinimumBuffers;
                properties->MaximumBuffers = (uint)captureOptions.MaximumBuffers;
                properties->MaximumFileSize = (uint)captureOptions.MaximumFileSize;
                properties->LogFileMode = captureOptions.ToLogFileMode();
                properties->FlushTimer = (uint)captureOptions.FlushTimer;
                if (logFileName != null)
                {
                    if (logFileName.Length >= NativeMethods.MAX_LOGFILE_PATH_LEN)
                    {
                        throw new ArgumentException("The log file path is too long.", "captureOptions");
                    }

                    char* target = (char*)((byte*)properties + properties->LogFileNameOffset);
                    for (int i = 0; i < logFileName.Length; i++)
                    {
                        target[i] = logFileName[i];
                    }
                }

                ulong sessionHandle;
                uint result = NativeMethods.StartTrace(out sessionHandle, sessionName, properties);
                if (result != 0)
                {
                    throw new Win32Exception((int)result);
                }

                var capture = new CdfCapture(sessionName, sessionHandle, logFileName, true, captureOptions.Flags, captureOptions.Level);
                if (handler != null)
                {
                    try
                    {
                        capture.StartConsumer(handler);
                    }
                    catch
                    {
                        capture.Dispose();
                        throw;
                    }
                }

                return capture;
            }
        }

        public void EnableModules(params string[] traceModules)
        {
            EnableModules(CdfAutoLog.DefaultValidateTraceModules, traceModules);
        }

        /// <summary>
        /// Enables each module, named or given by GUID, in this session. With validation a module
        /// must be installed; without it an unknown name gets the GUID derived from the name, as
        /// <see cref="CdfProvider.Create(string)"/> does.
        /// </summary>
        public void EnableModules(bool validateTraceModules, params string[] traceModules)
        {
            Dictionary<string, string> installed = GetAllTraceModulesFromRegistry();
            foreach (string module in traceModules)
            {
                Guid guid;
                string guidString;
                if (Guid.TryParse(module, out guid))
                {
                    if (validateTraceModules && !IsInstalledGuid(installed, guid))
                    {
                        throw new ArgumentException("Trace module \"" + module + "\" is not installed.");
                    }
                }
                else if (installed.TryGetValue(module, out guidString))
                {
                    guid = new Guid(guidString);
                }
                else if (validateTraceModules)
                {
                    throw new ArgumentException("Trace module \"" + module + "\" is not installed.");
                }
                else
                {
                    guid = Rfc4122.GenerateGuidFromName(module);
                }

                uint result = NativeMethods.EnableTrace(1, unchecked((uint)m_flags), (uint)m_level, ref guid, m_sessionHandle);
                if (result != 0)
                {
                    throw new Win32Exception((int)result);
                }
            }
        }

        public unsafe void Stop()
        {
            NativeMethods.EVENT_TRACE_PROPERTIES* properties;
            using (AllocateProperties(out properties))
            {
                uint result = NativeMethods.ControlTrace(0, m_sessionName, properties, NativeMethods.EVENT_TRACE_CONTROL_STOP);
                if (result != 0 && result != ERROR_WMI_INSTANCE_NOT_FOUND)
                {
                    throw new Win32Exception((int)result);
                }
            }

            m_stopped = true;

            // ProcessTrace returns once the session has stopped.
            if (m_consumer != null)
            {
                m_consumer.Join();
                m_consumer = null;
            }
        }

        public void Dispose()
        {
            if (m_ownsSession && !m_stopped)
            {
                Stop();
            }

            if (m_traceHandle != null)
            {
                m_traceHandle.Dispose();
                m_traceHandle = null;
            }
        }

        private static bool IsInstalledGuid(Dictionary<string, string> installed, Guid guid)
        {
            foreach (string value in installed.Values)
            {
                Guid installedGuid;
                if (Guid.TryParse(value, out installedGuid) && installedGuid == guid)
                {
                    return true;
                }
            }

            return false;
        }

        private static unsafe CdfProvider.SafeLocalAllocHandle AllocateProperties(out NativeMethods.EVENT_TRACE_PROPERTIES* properties)
        {
            int size = sizeof(NativeMethods.EVENT_TRACE_PROPERTIES) +
                       (NativeMethods.MAX_SESSION_NAME_LEN + NativeMethods.MAX_LOGFILE_PATH_LEN) * sizeof(char);
            CdfProvider.SafeLocalAllocHandle handle = NativeMethods.LocalAlloc(NativeMethods.LMEM_ZEROINIT, (UIntPtr)(uint)size);
            if (handle.IsInvalid)
            {
                throw new Win32Exception();
            }

            properties = (NativeMethods.EVENT_TRACE_PROPERTIES*)handle.DangerousGetHandle();
            properties->Wnode.BufferSize = size;
            properties->LoggerNameOffset = (uint)sizeof(NativeMethods.EVENT_TRACE_PROPERTIES);
            properties->LogFileNameOffset = properties->LoggerNameOffset + NativeMethods.MAX_SESSION_NAME_LEN * sizeof(char);
            return handle;
        }

        private unsafe void StartConsumer(ICdfCaptureTraceRecordHandler handler)
        {
            m_traceRecordHandler = handler;
            m_eventCallback = OnEventRecord;
            var logFile = new NativeMethods.EVENT_TRACE_LOGFILEW
            {
                LoggerName = m_sessionName,
                ProcessTraceMode = NativeMethods.PROCESS_TRACE_MODE_REAL_TIME | NativeMethods.PROCESS_TRACE_MODE_EVENT_RECORD,
                EventCallback = m_eventCallback,
            };

            ulong traceHandle = NativeMethods.OpenTrace(ref logFile);
            if (traceHandle == NativeMethods.INVALID_HANDLE_VALUE)
            {
                throw new Win32Exception();
            }

            m_traceHandle = new OpenTraceHandle(traceHandle);
            m_consumer = new Thread(() => NativeMethods.ProcessTrace(new[] { traceHandle }, 1, IntPtr.Zero, IntPtr.Zero));
            m_consumer.IsBackground = true;
            m_consumer.Name = "CdfCapture " + m_sessionName;
            m_consumer.Start();
        }

        /// <summary>
        /// Decodes the payload <see cref="CdfProvider.Write(int, int, string)"/> logs: message
        /// number, module name, flag, level and message.
        /// </summary>
        private unsafe void OnEventRecord(NativeMethods.EVENT_RECORD* record)
        {
            try
            {
                if (record->EventHeader.ProviderId != CdfProvider.MessageGuid)
                {
                    return;
                }

                byte* data = (byte*)record->UserData;
                byte* end = data + record->UserDataLength;
                data += sizeof(ushort);
                string moduleName = ReadString(ref data, end);
                if (end - data < 2 * sizeof(int))
                {
                    return;
                }

                int flag = *(int*)data;
                int level = *(int*)(data + sizeof(int));
                data += 2 * sizeof(int);

                var traceRecord = new CdfTraceRecord
                {
                    m_traceNumber = Interlocked.Increment(ref m_traceNumber),
                    m_class = (CdfClass)flag,
                    m_level = level,
                    m_processId = record->EventHeader.ProcessId,
                    m_threadId = record->EventHeader.ThreadId,
                    m_cpu = record->BufferContext.ProcessorNumber,
                    m_time = DateTime.FromFileTimeUtc(record->EventHeader.TimeStamp),
                    m_moduleName = moduleName,
                    m_message = ReadString(ref data, end),
                };
                m_traceRecordHandler.OnHandleRecord(traceRecord);
            }
            catch (Exception ex)
            {
                // Nothing may be thrown back into ETW's callback.
                TraceModules.System.TraceError(ex.ToString());
            }
        }

        private static unsafe string ReadString(ref byte* data, byte* end)
        {
            char* start = (char*)data;
            char* current = start;
            while ((byte*)(current + 1) <= end && *current != '\0')
            {
                current++;
            }

            string value = new string(start, 0, (int)(current - start));
            data = (byte*)(current + 1);
            return value;
        }
    }
}

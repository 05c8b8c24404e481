using System;
using System.ComponentModel;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using Telemetry;
using Telemetry.Collection;
using Telemetry.NamedPipeWrapper;
using Telemetry.Tracing;

namespace AotListener
{
    /// <summary>
    /// The always-on trace of this AOT process: while the "trace" listener setting
    /// is enabled, a circular trace session over the white-listed providers writes into a new
    /// AOTTrace file in the persist folder, and the AOT named pipe hands the trace collector the
    /// recent files. Each interrupt and each collector request closes the current file and starts a
    /// new session on the settings read afresh; a disabled setting leaves no session and no pipe.
    /// </summary>
    class TraceListener
    {
        private const string SessionName = "ObrotroAOT";
        private const uint ErrorAlreadyExists = 183;
        private const uint ControlStop = 1;            // EVENT_TRACE_CONTROL_STOP
        private const uint EnableProvider = 1;         // EVENT_CONTROL_CODE_ENABLE_PROVIDER

        private readonly object _sync = new object();
        private readonly AotTraceCache _cache = new AotTraceCache();
        private EventTracePropertiesWrapper _session;
        private ulong _sessionHandle;
        private PipeServer<TelemetryServiceMessageTypes> _pipe;

        public void Start()
        {
            lock (_sync)
            {
                Restart();
            }
        }

        public void Interrupt()
        {
            lock (_sync)
            {
                Restart();
            }
        }

        public void Stop()
        {
            lock (_sync)
            {
                StopSession();
                StopPipe();
            }
        }

        private void Restart()
        {
            StopSession();
            if (!ListenerParameterParser.IsListenerEnabled(TraceCollector.CollectorId))
            {
                StopPipe();
                return;
            }
            StartSession();
            if (_pipe == null)
            {
                _pipe = new PipeServer<TelemetryServiceMessageTypes>(Configuration.Current.AotProcessNamedPipeName, PipeDirection.InOut);
                _pipe.MessageReceived += HandleRequest;
                _pipe.Start();
            }
        }

        private void StartSession()
        {
            _cache.SetConfiguration();
            Directory.CreateDirectory(_cache.TraceLocation);
            _cache.CleanTraceFiles();

            var session = new EventTracePropertiesWrapper
            {
                LoggerName = SessionName,
                LogFileName = Path.Combine(_cache.TraceLocation, _cache.GetNewAotFileName()),
                MaximumFileSizeInMB = _cache.MaxAotTraceSizeInMB
            };
            uint error = StartTrace(out _sessionHandle, SessionName, session.NativePointer);
            if (error == ErrorAlreadyExists)
            {
                // A session left by a listener that did not stop; it is closed and started anew.
                ControlTrace(0, SessionName, session.NativePointer, ControlStop);
                error = StartTrace(out _sessionHandle, SessionName, session.NativePointer);
            }
            if (error != 0)
            {
                session.Dispose();
                throw new Win32Exception((int)error);
            }
            _session = session;

            foreach (var provider in ProviderWhiteList.Providers)
            {
                Guid guid = provider.guid;
                EnableTraceEx2(_sessionHandle, ref guid, EnableProvider, provider.traceLevel, provider.classFlags, 0, 0, IntPtr.Zero);
            }
        }

        private void StopSession()
        {
            if (_session == null)
            {
                return;
            }
            ControlTrace(_sessionHandle, null, _session.NativePointer, ControlStop);
            _session.Dispose();
            _session = null;
        }

        private void StopPipe()
        {
            if (_pipe != null)
            {
                _pipe.Stop();
                _pipe.Dispose();
                _pipe = null;
            }
        }

        /// <summary>
        /// Answers the trace collector: the current file is closed so it can be copied whole, and
        /// the files of the requested duration (in seconds) are returned.
        /// </summary>
        private void HandleRequest(object sender, MessageReceivedEventArgs<TelemetryServiceMessageTypes> e)
        {
            if (e.MessageType != TelemetryServiceMessageTypes.MsgTypeGetAOTTraceReq)
            {
                return;
            }
            var req = MessageReceivedEventArgs<TelemetryServiceMessageTypes>.Deserialize<GetAOTTraceReq>(e.GetMessage());
            FileInfo[] files;
            lock (_sync)
            {
                StopSession();
                StartSession();
                files = _cache.GetTraceFilesByTime(req.duration);
            }
            ((PipeServer<TelemetryServiceMessageTypes>)sender).Send(TelemetryServiceMessageTypes.MsgTypeGetAOTTraceRsp, new GetAOTTraceRsp(null, null, files));
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern uint StartTrace(out ulong sessionHandle, string sessionName, IntPtr properties);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        private static extern uint ControlTrace(ulong sessionHandle, string sessionName, IntPtr properties, uint controlCode);

        [DllImport("advapi32.dll")]
        private static extern uint EnableTraceEx2(ulong sessionHandle, ref Guid providerId, uint controlCode, byte level,
            ulong matchAnyKeyword, ulong matchAllKeyword, uint timeout, IntPtr enableParameters);
    }
}

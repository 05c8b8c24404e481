/*
 * Serializable listener settings; the trace listener is enabled by default, and its size, slice
 * duration and directory stay null until given.
 */
using System;

namespace Telemetry
{
    [Serializable]
    public class ListenerParameters
    {
        public TraceListenerParameter trace;
    }

    [Serializable]
    public class TraceListenerParameter
    {
        public bool enabled = true;
        public int? maxSizeBytes { get; set; }
        public int? sliceDurationSeconds { get; set; }
        public string persistDirectory { get; set; }
    }
}

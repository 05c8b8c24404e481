namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// <para>
    /// Contains buffer and event statistics about a capture session.
    /// </para>
    /// </summary>
    /// <remarks>
    /// <para>
    /// Example usage
    /// </para>
    /// <format type="text/html">
    /// <![CDATA[
    /// <blockquote><pre>
    /// public static void DumpSessionStats(string sessionName)
    /// {
    ///     using (var cdfCapture = CdfCapture.Get(sessionName))
    ///     {
    ///         Console.WriteLine("CaptureStats.BufferCount = {0}.", cdfCapture.CaptureStats.BufferCount);
    ///         Console.WriteLine("CaptureStats.FreeBuffers = {0}.", cdfCapture.CaptureStats.FreeBuffers);
    ///         Console.WriteLine("CaptureStats.EventsLost = {0}.", cdfCapture.CaptureStats.EventsLost);
    ///         Console.WriteLine("CaptureStats.BuffersWritten = {0}.", cdfCapture.CaptureStats.BuffersWritten);
    ///         Console.WriteLine("CaptureStats.LogBufferLost = {0}.", cdfCapture.CaptureStats.LogBufferLost);
    ///         Console.WriteLine("CaptureStats.RealTimeBufferLost = {0}.", cdfCapture.CaptureStats.RealTimeBufferLost);
    ///     }
    /// }
    /// </pre></blockquote>
    /// ]]></format>
    /// </remarks>
    public sealed class CdfCaptureStats
    {
        /// <summary>
        /// Keeps the pointer rather than copying values, so each read returns the current content
        /// of that native block, which must remain valid while this object is used.
        /// </summary>
        internal unsafe CdfCaptureStats(NativeMethods.EVENT_TRACE_PROPERTIES* pEtp)
        {
            m_pEtp = pEtp;
        }

        private unsafe NativeMethods.EVENT_TRACE_PROPERTIES* m_pEtp;

        /// <summary>
        /// Gets the number of event tracing buffers currently in the session.
        /// </summary>
        /// <value>
        /// A <see langword="int" /> value indicating the number of event tracing buffers.
        /// </value>
        public unsafe int BufferCount
        {
            get
            {
                // Native unsigned counts are cast to int; values above int.MaxValue would appear
                // negative.
                return (int)m_pEtp->NumberOfBuffers;
            }
        }

        /// <summary>
        /// Gets the number of buffers remaining for Event Tracing for Windows (ETW) to use to capture data.
        /// </summary>
        /// <value>
        /// A <see langword="int" /> value indicating the number of free buffers.
        /// </value>
        public unsafe int FreeBuffers
        {
            get
            {
                return (int)m_pEtp->FreeBuffers;
            }
        }

        /// <summary>
        /// Gets the number of events that have been lost.
        /// </summary>
        /// <value>
        /// A <see langword="int" /> value indicating the number of events that have been lost.
        /// </value>
        public unsafe int EventsLost
        {
            get
            {
                return (int)m_pEtp->EventsLost;
            }
        }

        /// <summary>
        /// Gets the number of buffers that have been written to file.
        /// </summary>
        /// <value>
        /// A <see langword="int" /> value indicating the number of buffers that were written to the log file.
        /// </value>
        public unsafe int BuffersWritten
        {
            get
            {
                return (int)m_pEtp->BuffersWritten;
            }
        }

        /// <summary>
        /// Gets the number of buffers that Event Tracing for Windows (ETW) could not write to log file.
        /// </summary>
        /// <value>
        /// A <see langword="int" /> value indicating the number of buffers that could not be written to the log file.
        /// </value>
        public unsafe int LogBufferLost
        {
            get
            {
                return (int)m_pEtp->LogBuffersLost;
            }
        }

        /// <summary>
        /// Gets the number of buffers that Event Tracing for Windows (ETW) could not deliver in real time to consumers.
        /// </summary>
        /// <value>
        /// A <see langword="int" /> value indicating the number of buffers that could not be delivered in real time.
        /// </value>
        public unsafe int RealTimeBufferLost
        {
            get
            {
                return (int)m_pEtp->RealTimeBuffersLost;
            }
        }

        /// <summary>
        /// Each value is read from the native block once, at the moment of formatting.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                    null,
                    "BufferCount={0}, FreeBuffers={1}, EventsLost={2}, BuffersWritten={3}, LogBufferLost={4}, RealTimeBufferLost={5}",
                    BufferCount,
                    FreeBuffers,
                    EventsLost,
                    BuffersWritten,
                    LogBufferLost,
                    RealTimeBufferLost);
        }
    }
}

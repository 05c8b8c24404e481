/*
 * StringWriter that collects characters passed to Write(char) in its own StringBuilder. Each
 * WriteLine appends a newline, sends the buffered text to the TraceSource as one Information
 * event, and then empties the buffer.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace Obrotro.Diagnostics.Tracing
{
    public class TraceSourceTextWriter : System.IO.StringWriter
    {
        private StringBuilder m_sb;
        private TraceSource m_traceSource;

        public TraceSourceTextWriter(TraceSource traceSource) : this(traceSource, null)
        {
        }

        public TraceSourceTextWriter(TraceSource traceSource, IFormatProvider formatProvider) : base(formatProvider)
        {
            m_sb = new StringBuilder();
            m_traceSource = traceSource;
        }

        public override void WriteLine()
        {
            m_sb.AppendLine();

            // The event text includes the trailing newline added by AppendLine.
            m_traceSource.TraceEvent(TraceEventType.Information, 0, m_sb.ToString());

            // Resetting the length empties the buffer, so the next line starts fresh.
            m_sb.Length = 0;
        }

        public override void WriteLine(string value)
        {
            m_sb.AppendLine(value);

            m_traceSource.TraceEvent(TraceEventType.Information, 0, m_sb.ToString());

            m_sb.Length = 0;
        }

        public override void Write(char value)
        {
            m_sb.Append(value);
        }
    }
}

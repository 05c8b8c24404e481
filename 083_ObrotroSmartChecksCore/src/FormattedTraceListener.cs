using System;
using System.Diagnostics;
using System.Text;

namespace Obrotro.SmartChecks.Core
{
    /// <summary>
    /// Used for timestamps and better time-based segmentation capabilities
    /// </summary>
    public abstract class FormattedTraceListener : TraceListener
    {
        /// <summary>
        /// Every field of a trace line is separated by this character, e.g.
        /// "12:30:01.5|MyCheck.1|Information|7|text".
        /// </summary>
        private const char DELIMITER = '|';

        #region Overrides

        // Use this overload as the default so that we can guarantee that the data
        // is fully formatted, even in derived classes.
        public override void TraceEvent(
          TraceEventCache eventCache,
          string source,
          TraceEventType eventType,
          int id,
          string format,
          params object[] args)
        {
            var sb = new StringBuilder();

            // The time is written only when the DateTime option is set; the console listener sets
            // only ThreadId, so it gets no time.
            if (TraceOutputOptions.HasFlag(TraceOptions.DateTime))
            {
                sb.Append(eventCache.DateTime.ToLocalTime().TimeOfDay).Append(DELIMITER);
            }

            sb.Append(source)
              .Append(DELIMITER)
              .Append(eventType);

            if (TraceOutputOptions.HasFlag(TraceOptions.ThreadId))
            {
                sb.Append(DELIMITER).Append(eventCache.ThreadId);
            }

            sb.Append(DELIMITER);

            // With no args the format string is written as is, so braces in a plain message do not
            // cause a FormatException.
            if (args != null)
            {
                sb.AppendFormat(format, args);
            }
            else
            {
                sb.Append(format);
            }

            // Everything goes through WriteLine, so derived listeners only need Write and
            // WriteLine to get the full line.
            WriteLine(sb.ToString());
        }

        // Use this overload as the default so that we can guarantee that the data
        // is fully formatted, even in derived classes.
        public override void TraceEvent(
          TraceEventCache eventCache,
          string source,
          TraceEventType eventType,
          int id,
          string message)
        {
            var sb = new StringBuilder();

            if (TraceOutputOptions.HasFlag(TraceOptions.DateTime))
            {
                sb.Append(eventCache.DateTime.ToLocalTime().TimeOfDay).Append(DELIMITER);
            }

            sb.Append(source)
              .Append(DELIMITER)
              .Append(eventType);

            if (TraceOutputOptions.HasFlag(TraceOptions.ThreadId))
            {
                sb.Append(DELIMITER).Append(eventCache.ThreadId);
            }

            // Same layout as the formatted overload, so lines from both overloads can be split on
            // the same delimiter.
            sb.Append(DELIMITER).Append(message);

            WriteLine(sb.ToString());
        }

        #endregion
    }
}

/*
 * Adds level-named shortcuts to TraceSource, each forwarding to TraceEvent with event id 0, plus
 * exception tracing that flattens an exception chain into one Error event. Conditional("TRACE")
 * removes calls to these methods, along with the evaluation of their arguments, from callers
 * compiled without the TRACE symbol. Formatted overloads pass format and args straight through,
 * while the exception overloads format the message themselves before building the text.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace Obrotro.SmartChecks.Core
{
    public static class TraceSourceExtensions
    {
        [Conditional("TRACE")]
        public static void TraceCritical(this TraceSource traceSource, string message)
        {
            traceSource.TraceEvent(TraceEventType.Critical, 0, message);
        }

        [Conditional("TRACE")]
        public static void TraceCritical(this TraceSource traceSource, string format, params object[] args)
        {
            traceSource.TraceEvent(TraceEventType.Critical, 0, format, args);
        }

        [Conditional("TRACE")]
        public static void TraceError(this TraceSource traceSource, string message)
        {
            traceSource.TraceEvent(TraceEventType.Error, 0, message);
        }

        [Conditional("TRACE")]
        public static void TraceError(this TraceSource traceSource, string format, params object[] args)
        {
            traceSource.TraceEvent(TraceEventType.Error, 0, format, args);
        }

        [Conditional("TRACE")]
        public static void TraceWarning(this TraceSource traceSource, string message)
        {
            traceSource.TraceEvent(TraceEventType.Warning, 0, message);
        }

        [Conditional("TRACE")]
        public static void TraceWarning(this TraceSource traceSource, string format, params object[] args)
        {
            traceSource.TraceEvent(TraceEventType.Warning, 0, format, args);
        }

        [Conditional("TRACE")]
        public static void TraceVerbose(this TraceSource traceSource, string message)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, message);
        }

        [Conditional("TRACE")]
        public static void TraceVerbose(this TraceSource traceSource, string format, params object[] args)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, format, args);
        }

        /// <summary>
        /// Default overload, used by CheckBase.Run: it includes stack traces and walks inner
        /// exceptions.
        /// </summary>
        [Conditional("TRACE")]
        public static void TraceException(this TraceSource traceSource, Exception ex, string message = null)
        {
            TraceException(traceSource, ex, true, true, message);
        }

        [Conditional("TRACE")]
        public static void TraceException(this TraceSource traceSource, Exception ex, string format, params object[] args)
        {
            // string.Format throws on a null format or a placeholder with no matching argument, so
            // a bad format fails here before anything is traced.
            TraceException(traceSource, ex, true, true, string.Format(format, args));
        }

        [Conditional("TRACE")]
        public static void TraceException(this TraceSource traceSource, Exception ex, bool bIncludeCallStack, bool bInnerException,
          string message = null)
        {
            // A null message gives an empty builder, so the text then starts with the line break
            // before the first exception message.
            var builder = new StringBuilder(message);
            AddException(builder, ex, bIncludeCallStack, bInnerException);
            traceSource.TraceEvent(TraceEventType.Error, 0, builder.ToString());
        }

        [Conditional("TRACE")]
        public static void TraceException(this TraceSource traceSource, Exception ex, bool bIncludeCallStack, bool bInnerException, string format, params object[] args)
        {
            TraceException(traceSource, ex, bIncludeCallStack, bInnerException, string.Format(format, args));
        }

        /// <summary>
        /// Appends the message and, when requested, the stack trace, each after a newline and
        /// skipped when blank, then recurses into the inner exception if bInnerException is set.
        /// Example: outer A wrapping B, both flags true, gives newline, A, newline, A's stack,
        /// newline, B, newline, B's stack; a null exception adds nothing.
        /// </summary>
        private static void AddException(StringBuilder sb, Exception ex, bool bIncludeCallStack, bool bInnerException)
        {
            if (ex != null)
            {
                if (!string.IsNullOrWhiteSpace(ex.Message))
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(ex.Message);
                }

                if (bIncludeCallStack && !string.IsNullOrWhiteSpace(ex.StackTrace))
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(ex.StackTrace);
                }

                if (bInnerException && ex.InnerException != null)
                {
                    AddException(sb, ex.InnerException, bIncludeCallStack, bInnerException);
                }
            }
        }
    }
}

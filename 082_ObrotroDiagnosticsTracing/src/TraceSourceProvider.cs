using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// Unfiltered ITraceProvider: every call goes straight to TraceEvent, and only the switch and
    /// the listener filters apply.
    /// </summary>
    internal class TraceSourceProvider : TraceSource, ITraceProvider, ITraceProviderInfo
    {
        /// <summary>
        /// The module name for trace generating.
        /// </summary>
        public string ModuleName
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// The module Guid for trace generating.
        /// </summary>
        public string ModuleGuid
        {
            get
            {
                foreach (var listener in Listeners)
                {
                    if (listener is CtxTraceListener)
                        return ((CtxTraceListener)listener).ModuleGuid;
                }

                return Rfc4122.GenerateGuidFromName(Name).ToString();
            }
        }

        /// <summary>Initializes a new instance of the <see cref="TraceSource" /> class, specifying the name of the source.</summary>
        /// <param name="name">The name of the source. </param>
        public TraceSourceProvider(string name) : base(name) { }

        /// <summary>
        /// Generates verbose trace message.
        /// </summary>
        /// <param name="message">The trace message to generate.</param>
        public void TraceVerbose(string message)
        {
            TraceEvent(TraceEventType.Verbose, 0, message);
        }

        /// <summary>
        /// Generates verbose trace message.
        /// </summary>
        /// <param name="format">The trace message format.</param>
        /// <param name="args">The format arguments.</param>
        public void TraceVerbose(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Verbose, 0, format, args);
        }

        /// <summary>
        /// Generates informational trace message.
        /// </summary>
        /// <param name="message">The trace message to generate.</param>
        public void TraceInformation(string message)
        {
            TraceEvent(TraceEventType.Information, 0, message);
        }

        /// <summary>
        /// Generates informational trace message.
        /// </summary>
        /// <param name="format">The trace message format.</param>
        /// <param name="args">The format arguments.</param>
        public void TraceInformation(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Information, 0, format, args);
        }
        /// <summary>
        /// Generates warning trace message.
        /// </summary>
        /// <param name="message">The trace message to generate.</param>
        public void TraceWarning(string message)
        {
            TraceEvent(TraceEventType.Warning, 0, message);
        }

        /// <summary>
        /// Generates warning trace message.
        /// </summary>
        /// <param name="format">The trace message format.</param>
        /// <param name="args">The format arguments.</param>
        public void TraceWarning(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Warning, 0, format, args);
        }

        /// <summary>
        /// Generates error trace message.
        /// </summary>
        /// <param name="message">The trace message to generate.</param>
        public void TraceError(string message)
        {
            TraceEvent(TraceEventType.Error, 0, message);
        }

        /// <summary>
        /// Generates error trace message.
        /// </summary>
        /// <param name="format">The trace message format.</param>
        /// <param name="args">The format arguments.</param>
        public void TraceError(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Error, 0, format, args);
        }

        /// <summary>
        /// Generates entry/exit trace message.
        /// </summary>
        /// <param name="message">The trace message to generate.</param>
        public void TraceEntryExit([CallerMemberName] string message = "")
        {
            // Entry/exit and performance messages are emitted as Verbose events with no prefix or
            // timing added.
            TraceEvent(TraceEventType.Verbose, 0, message);
        }

        /// <summary>
        /// Generates entry/exit trace message.
        /// </summary>
        /// <param name="format">The trace message format.</param>
        /// <param name="args">The format arguments.</param>
         public void TraceEntryExit(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Verbose, 0, format, args);
        }

        /// <summary>
        /// Generates performance trace message.
        /// </summary>
        /// <param name="message">The trace message to generate.</param>
        public void TracePerformance(string message)
        {
            TraceEvent(TraceEventType.Verbose, 0, message);
        }

        /// <summary>
        /// Generates performance trace message.
        /// </summary>
        /// <param name="format">The trace message format.</param>
        /// <param name="args">The format arguments.</param>
        public void TracePerformance(string format, params object[] args)
        {
            TraceEvent(TraceEventType.Verbose, 0, format, args);
        }
    }
}

using System.ComponentModel;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Diagnostics
{
    /// <summary>
    /// Provides utilities to trace application code behavior.
    /// </summary>
    /// <remarks>
    /// Our tracing is  an extension of System.Diagnostics.Trace, which is simply able to log 
    /// messages to new windows trace listeners.
    /// 
    /// Each Obrotro assembly will create a tracer with the name that includes the assembly name,
    /// like a namespace of the tracer and we keep the pattern: 
    ///             Obrotro.&lt;CompanyName&gt;.&lt;ProductName&gt;.&lt;OtherInfo&gt;
    /// e.g. for this tracer: Obrotro.DeliveryServices.Tracing.
    /// 
    /// Our product diagnostic tool, like Log Analyzer, implement a custom Listener that is attach to the tracer, and will log 
    /// application diagnostic messages into a file.
    /// <para/>
    /// This class is derived from the .NET Framework class System.Diagnostics.TraceSource. The following extensions are 
    /// supported.
    /// <list type="bullet">
    ///     <item>
    ///         <term>TracerManager</term>
    ///         <description>Tracer can now be registered with TracerManager. This allows our logging application to control 
    ///         tracing for all tracers.</description>
    ///     </item>
    ///     <item>
    ///         <term>Simplified Writing to Trace</term>
    ///         <description>The Tracer class expose method to write a trace event using its valid levels. e.g. the error
    ///         category will call trace event with TraceEventType.Error.
    ///         <para/>
    ///         Please note that App Code should be following our LogLevel's  guidelines to write composite messages
    ///         with positional format items ({0},..,{n}). This will ensure that our infrastructure can localize
    ///         the resource messages correctly.
    ///         </description>
    ///     </item>
    /// </list>
    /// </remarks>
    [Localizable(false)]
    public class Tracer : TraceSource
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Tracer" /> class.
        /// </summary>
        /// <param name="name">Name of the tracer.</param>
        public Tracer(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Gets a value indicating whether to trace errors
        /// </summary>
        /// <value><c>true</c> if trace errors; otherwise, <c>false</c>.</value>
        public bool TraceError
        {
            // These checks let callers skip building a message when the level would be filtered
            // out.
            get { return this.Switch.ShouldTrace(TraceEventType.Error); }
        }

        /// <summary>
        /// Gets a value indicating whether to trace warnings.
        /// </summary>
        /// <value><c>true</c> if trace warnings; otherwise, <c>false</c>.</value>
        public bool TraceWarning
        {
            get { return this.Switch.ShouldTrace(TraceEventType.Warning); }
        }

        /// <summary>
        /// Gets a value indicating whether to trace informational messages.
        /// </summary>
        /// <value><c>true</c> if trace info; otherwise, <c>false</c>.</value>
        public bool TraceInfo
        {
            get { return this.Switch.ShouldTrace(TraceEventType.Information); }
        }

        /// <summary>
        /// Gets a value indicating whether to trace verbose.
        /// </summary>
        /// <value><c>true</c> if trace verbose; otherwise, <c>false</c>.</value>
        public bool TraceVerbose
        {
            get { return this.Switch.ShouldTrace(TraceEventType.Verbose); }
        }

        /// <summary>
        /// Writes an information event to the trace listeners.
        /// </summary>
        /// <param name="message">Message to produce</param>
        /// <param name="args">Message arguments</param>
        public void WriteInformation([Localizable(false)] string message, params object[] args)
        {
            // A message written without an id uses event id 0. This applies to every level.
            WriteInformation(0, message, args);
        }

        /// <summary>
        /// Writes an information event to the trace listeners.
        /// </summary>
        /// <param name="id">Event id</param>
        /// <param name="message">Message to produce</param>
        /// <param name="args">Message arguments</param>
        public void WriteInformation(int id, string message, params object[] args)
        {
            // TraceSource only formats the message when arguments are supplied, so literal braces
            // are safe with no args but must be escaped when args are given.
            this.TraceEvent(TraceEventType.Information, id, message, args);
        }

        /// <summary>
        /// Writes a warning event to the trace listeners.
        /// </summary>
        /// <param name="message">Message to produce</param>
        /// <param name="args">Message arguments</param>
        public void WriteWarning(string message, params object[] args)
        {
            WriteWarning(0, message, args);
        }

        /// <summary>
        /// Writes a warning event to the trace listeners.
        /// </summary>
        /// <param name="id">Event id</param>
        /// <param name="message">Message to produce</param>
        /// <param name="args">Message arguments</param>
        public void WriteWarning(int id, string message, params object[] args)
        {
            // Event type Warning.
            this.TraceEvent(TraceEventType.Warning, id, message, args);
        }

        /// <summary>
        /// Writes an error event to the trace listeners.
        /// </summary>
        /// <param name="message">Message to produce</param>
        /// <param name="args">Message arguments</param>
        public void WriteError(string message, params object[] args)
        {
            WriteError(0, message, args);
        }

        /// <summary>
        /// Writes an error event to the trace listeners.
        /// </summary>
        /// <param name="id">Event id</param>
        /// <param name="message">Message to produce</param>
        /// <param name="args">Message arguments</param>
        public void WriteError(int id, string message, params object[] args)
        {
            // Event type Error.
            this.TraceEvent(TraceEventType.Error, id, message, args);
        }

        /// <summary>
        /// Writes a verbose event to the trace listeners.
        /// </summary>
        /// <param name="message">Message to produce</param>
        /// <param name="args">Message arguments</param>
        public void WriteVerbose(string message, params object[] args)
        {
            WriteVerbose(0, message, args);
        }

        /// <summary>
        /// Writes a verbose event to the trace listeners.
        /// </summary>
        /// <param name="id">Event id</param>
        /// <param name="message">Message to produce</param>
        /// <param name="args">Message arguments</param>
        public void WriteVerbose(int id, string message, params object[] args)
        {
            // Event type Verbose, which is dropped by any switch level above Verbose.
            this.TraceEvent(TraceEventType.Verbose, id, message, args);
        }
    }
}

using System;
using System.Diagnostics;
using System.Globalization;
using System.Security.Permissions;

namespace Obrotro.DeliveryServices.Diagnostics
{
    /// <summary>
    /// Trace listener implementation that store events in a circular pesudo-serialized format that can be serialized is needed
    /// around a user configurable number of files.
    /// </summary>
    public class CircularTraceListener : XmlWriterTraceListener
    {
        /// <summary>
        /// The circular wrtier that is manageing the physical files.
        /// </summary>
        private readonly CircularWriter circularWriter;

        /// <summary>
        /// Holds the default maximum file size. This defines the constant for the above property if needed, used, or
        /// already defined elswhere.
        /// </summary>
        private const int DefaultFileSizeKB = 5000;
        /// <summary>
        /// Used when the fileCount attribute is missing or does not parse.
        /// </summary>
        private const int DefaultFileCount = 3;
        private const int MinimumFileCount = 1;
        private const int MaximumFileCount = 999;

        private const int MinimumFileSizeKB = 1;
        /// <summary>
        /// This value is in KB, and the caller multiplies it by 1024 to get bytes, so the largest
        /// result is 100 GB.
        /// </summary>
        private const int MaximumFileSizeKB = 100 * 1024 * 1024;
        private const string DefaultTraceFileName = "StoreFrontServices";

        /// <summary>
        /// Indicates if the listener has been initialized with its configuration and the managed circulat writer object
        /// has been initialized as appropriate from this listener state.
        /// </summary>
        private bool initialized;

        public CircularTraceListener(CircularWriter writer)
            : base(writer)
        {
            this.circularWriter = writer;
            this.initialized = false;
        }

        /// <summary>
        /// Files are named from this base plus a three-digit index, e.g.
        /// StoreFrontServices000.svclog.
        /// </summary>
        public CircularTraceListener(string baseFilename = DefaultTraceFileName)
            : this(new CircularWriter(baseFilename))
        {
        }

        /// <summary>
        /// The maximum file size configured.
        /// </summary>
        public long MaxFileSize { get; private set; }

        /// <summary>
        /// The number of files configured.
        /// </summary>
        public int FileCount { get; private set; }

        /// <summary>
        /// A null value means default; any other value is clamped, e.g. 0 becomes 1 and 5000
        /// becomes 999.
        /// </summary>
        public static int GetValidFileCount(int? value) 
        { 
            return !value.HasValue ? DefaultFileCount : Constrain(value.Value, MinimumFileCount, MaximumFileCount);
        }

        public static int GetValidMaxFileSizeKb(int? value)
        {
            return !value.HasValue ? DefaultFileSizeKB : Constrain(value.Value, MinimumFileSizeKB, MaximumFileSizeKB);
        }

        /// <summary>
        /// The listener's Attributes collection only accepts attribute names returned here, and
        /// anything else in configuration is rejected.
        /// </summary>
        protected override string[] GetSupportedAttributes()
        {
            return CustomTracingParameters.GetParameters();
        }
        #region Insure Initialzed

        public override void TraceData(
            TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            EnsureInitialized();
            base.TraceData(eventCache, source, eventType, id, data);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
        {
            EnsureInitialized();
            base.TraceEvent(eventCache, source, eventType, id);
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data)
        {
            EnsureInitialized();
            base.TraceData(eventCache, source, eventType, id, data);
        }

        public override void TraceEvent(
            TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            EnsureInitialized();
            base.TraceEvent(eventCache, source, eventType, id, format, args);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            EnsureInitialized();
            base.TraceEvent(eventCache, source, eventType, id, message);
        }

        public override void TraceTransfer(
            TraceEventCache eventCache, string source, int id, string message, Guid relatedActivityId)
        {
            EnsureInitialized();
            base.TraceTransfer(eventCache, source, id, message, relatedActivityId);
        }

        /// <summary>
        /// Attributes only become available after the listener is built from configuration, so file
        /// settings are read on the first trace call rather than in the constructor.
        /// </summary>
        private void EnsureInitialized()
        {
            if (this.initialized)
            {
                return;
            }

            this.MaxFileSize = GetMaxFileSize();
            this.FileCount = GetFileCount();
            // CircularWriter.Initialize throws if it is called twice, so this must run only once.
            this.circularWriter.Initialize(this.MaxFileSize, this.FileCount);
            this.initialized = true;
        }
        #endregion
        private long GetMaxFileSize()
        {
            var maxFileSizeKB = GetIntegerAttribute(CustomTracingParameters.MaxFileSizeAttributeName);
            // Converts KB to bytes, e.g. 5000 becomes 5,120,000.
            return CircularTraceListener.GetValidMaxFileSizeKb(maxFileSizeKB) * 1024L;
        }

        private int GetFileCount()
        {
            var fileCount = GetIntegerAttribute(CustomTracingParameters.FileCountAttributeName);
            return CircularTraceListener.GetValidFileCount(fileCount);
        }

        /// <summary>
        /// A missing, empty or unparseable attribute returns null, so the caller falls back to its
        /// default.
        /// </summary>
        private int? GetIntegerAttribute(string name)
        {
            try
            {
                string value = this.Attributes[name];

                return string.IsNullOrEmpty(value)
                    ? (int?)null
                    : int.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out int integerAttribute)
                        ? integerAttribute
                        : (int?)null;
            }
            catch
            {
                return (int?)null;
            }
        }

        private static int Constrain(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }
    }
}

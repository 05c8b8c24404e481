using System;
using System.IO;

namespace Telemetry.Tracing
{
    /// <summary>
    /// An in-memory buffer for one time slice of compressed JSON trace items, together with the
    /// time range those items cover.
    /// </summary>
    public class CompressedBufferSegment : MemoryStream
    {
        //Keep the start capacity to 40 kb. Thus size computation will not be high
        public CompressedBufferSegment() : base(40 * 1024)
        {
            //set the startTime
            this.StartTime = DateTime.UtcNow;
        }

        public override int Capacity
        {
            get
            {
                return base.Capacity;
            }
            set
            {
                base.Capacity = value;
            }
        }

        /// <summary>
        /// Set to the time of the first item by the stream. The value from the constructor is only
        /// a placeholder until then.
        /// </summary>
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}

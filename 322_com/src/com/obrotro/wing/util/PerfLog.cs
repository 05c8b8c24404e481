using System;
using System.Runtime.CompilerServices;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.wing.platform;

namespace com.obrotro.wing.util
{
    /// <summary>
    /// Class that allows performance logging to occur in a thread-safe manner.
    /// </summary>
    public sealed class PerfLog
    {
        private PerfTimer timer;

        private readonly string name;

        private readonly DateTime startTime;

        private readonly int startIdx;

        internal PerfLog(PerfTimer timer, string name)
        {
            this.timer = timer;
            this.name = name;
            // Captured at creation so elapsed() and renderLog measure from the moment the log was
            // opened.
            startTime = Obrotro.DeliveryServices.CoreUtilities.SystemTime.Now;
            // Records how many entries existed at open, so rendering shows only events recorded
            // after this log started.
            startIdx = timer.registerNewLog();
        }

        /// <summary>
        /// Closes the log.
        /// </summary>
        private void finalize()
        {
            close();
        }

        /// <summary>
        /// Check the elapsed time of the log.
        /// </summary>
        /// <returns>Milliseconds</returns>
        public long elapsed()
        {
            // A closed log has released its timer, so timing or rendering after close is refused.
            if (timer == null)
                throw new InvalidOperationException("Attempt to use closed performance log");

            return (long)(Obrotro.DeliveryServices.CoreUtilities.SystemTime.Now - startTime).TotalMilliseconds;
        }

        /// <summary>
        /// Stop the log. Can call >1 times with no effect.
        /// </summary>
        public void close()
        {
            // Clearing the timer makes repeat calls no-ops, so the timer's open-log count drops
            // exactly once per log.
            if (timer != null)
            {
                timer.unregisterLog();
                timer = null;
            }
        }

        /// <summary>
        /// Return a string rendering of the log.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (timer == null)
                throw new InvalidOperationException("Attempt to use closed performance log");

            // elapsed() runs before the timer render, so the total includes any events listed
            // after it.
            string str = "PerfLog - " + name + ": e=" + elapsed() + Environment.NewLine;

            str += timer.renderLog(startTime, startIdx);

            return str;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.wing.platform;

namespace com.obrotro.wing.util
{
    /// <summary>
    /// One timer per thread, held in a thread-local slot, collecting labelled events for every log
    /// open on that thread.
    /// </summary>
    public sealed class PerfTimer
    {
        private static readonly ThreadLocalSlot slot;

        private class Entry
        {
            public string Label { get; private set; }
            public DateTime Time { get; private set; }

            public Entry(string label, DateTime time)
            {
                Label = label;
                Time = time;
            }
        }

        private readonly List<Entry> times = new List<Entry>();

        private int numLogs;


        static PerfTimer()
        {
            slot = new ThreadLocalSlot();
        }

        /// <summary>dummy constructor to prevent instantiation from outside WingFrame</summary>
        private PerfTimer()
        {
            //empty
        }

        /// <summary>
        /// Factory to produce a log.
        /// </summary>
        /// <param name="name">A name to attach to the log</param>
        /// <returns>A new log that can be closed with close()</returns>
        public static PerfLog startLog(string name)
        {
            // The log attaches to the calling thread's timer, so record() calls on other threads
            // do not appear in it.
            return new PerfLog(current(), name);
        }


        /// <summary>
        /// Record an event within any open logs.
        /// </summary>
        /// <param name="label">A label to include in the log rendering</param>
        public static void record(string label)
        {
            current().DoRecord(label);
        }

        /// <summary>
        /// Record a new log in this timer.
        /// </summary>
        /// <returns>The index value to use as a low-water mark when creating the string render.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal int registerNewLog()
        {
            // The returned count is the index of the next entry, used as this log's first-entry
            // mark.
            ++numLogs;
            return times.Count;
        }

        /// <summary>
        /// Unregister a log.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal void unregisterLog()
        {
            --numLogs;
        }

        /// <summary>
        /// Render to a string the full log.
        /// </summary>
        /// <param name="startTime">The start of the log in absolute time</param>
        /// <param name="startIdx">The index into the records that correspond to the first event in the log</param>
        /// <returns></returns>
        internal string renderLog(DateTime startTime, int startIdx)
        {
            string newline = Environment.NewLine;

            string str = "";
            DateTime lastTime = startTime;
            // d is the gap from the previous entry (or log start) and t the offset from log start,
            // both in milliseconds.
            foreach (Entry entry in times.Where((el, idx) => idx >= startIdx))
            {
                str += string.Format("  {0}:d={1},t={2}{3}", entry.Label, (long)(entry.Time - lastTime).TotalMilliseconds, (long)(entry.Time - startTime).TotalMilliseconds,newline);
                lastTime = entry.Time;
            }

            return str;
        }

        private void DoRecord(string label)
        {
            // Events are kept only while at least one log is open; the first record() after all
            // logs close empties the list so it cannot grow without bound.
            if (numLogs > 0)
            {
                // Someone is waiting so record
                times.Add(new Entry(label, Obrotro.DeliveryServices.CoreUtilities.SystemTime.Now));
            }
            else if (times.Count > 0)
            {
                // No-one is waiting so clear down everything else
                // This prevents leakage
                times.Clear();
            }
        }

        private static PerfTimer current()
        {
            // Lazily creates this thread's timer on first use; no other thread reaches it through
            // the slot.
            PerfTimer timer = (PerfTimer)slot.getData();
            if (timer == null)
            {
                timer = new PerfTimer();
                slot.setData(timer);
            }
            return timer;
        }
    }
}

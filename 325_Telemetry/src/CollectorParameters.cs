/*
 * Serializable settings that choose which collectors run in a collection. Each simple collector
 * gets a switch object constructed with enabled set to true, so it runs unless turned off. The
 * trace, file and sfb entries carry extra data and stay null until set.
 */
using System;
using System.Collections.Generic;

namespace Telemetry
{
    [Serializable]
    public class CollectorSwitch
    {
        public bool enabled = true;
    }

    [Serializable]
    public class SfbParameter
    {
        public bool enabled = true;
        public string account;
        public List<string> accounts;
    }

    [Serializable]
    public class TraceCollectParameter
    {
        public bool enabled = true;
        public int durationSeconds { get; set; }
    }

    [Serializable]
    public class FileParameter
    {
        public bool enabled = true;
        public List<string> input;
        public List<string> output;
    }

    [Serializable] 
    public class CollectorParameters
    {
        public CollectorSwitch wmi = new CollectorSwitch();
        public CollectorSwitch process = new CollectorSwitch();
        public CollectorSwitch registry = new CollectorSwitch();

        public CollectorSwitch crashreport = new CollectorSwitch();
        public CollectorSwitch header = new CollectorSwitch();

        public CollectorSwitch localdata = new CollectorSwitch();
        public CollectorSwitch sitedata = new CollectorSwitch();

        public CollectorSwitch msi = new CollectorSwitch();

        /// <summary>
        /// Unlike the switches above these start null, so readers must check for null before
        /// reading enabled.
        /// </summary>
        public TraceCollectParameter trace;
        public FileParameter file;
        public SfbParameter sfb;
    }
}

/*
 * Times XML network operations against performance counters, one per instance name, held in a
 * process-wide concurrent dictionary so that every thread shares the same counter for a name.
 * GetOperationTimer fetches or creates the counters for the requesting application and the XML
 * server, wraps both in an OperationStopWatch, and returns it as IDisposable for the caller to
 * dispose.
 */
using Obrotro.DeliveryServices.PerformanceCounters;
using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;
using System;
using System.Collections.Concurrent;
using WingPerformanceCounters;

namespace Private.XML_Protocols.xmlclient
{
    public static class WingMetrics
    {
        private static readonly ConcurrentDictionary<string, WingNetworkPerformanceCounter> Counters = new ConcurrentDictionary<string, WingNetworkPerformanceCounter>();

        public static IDisposable GetOperationTimer(string requestingApplication, string xmlServer)
        {
            return new OperationStopWatch(new IPerformanceTimer[] { GetInstanceCounter(requestingApplication), GetInstanceCounter(xmlServer) });
        }

        private static WingNetworkPerformanceCounter GetInstanceCounter(string instance)
        {
            // A null or empty name gives a null entry in the timer array instead of a counter.
            if (string.IsNullOrEmpty(instance))
            {
                return null;
            }
            // Under contention GetOrAdd may run CreateInstanceCounter more than once, but only one
            // counter is kept for each name.
            return Counters.GetOrAdd(instance, CreateInstanceCounter);
        }

        private static WingNetworkPerformanceCounter CreateInstanceCounter(string instance)
        {
            return new WingNetworkPerformanceCounter(instance);
        }
    }
}

/*
 * Keeps one ControllerActionPerformanceCounter per instance name in a process-wide concurrent
 * dictionary and records action durations into it, creating a counter the first time a name is
 * seen.
 */
using Obrotro.DeliveryServices.Mvc.PerformanceCounters;
using System;
using System.Collections.Concurrent;

namespace Obrotro.DeliveryServices.Mvc.Controllers.Timing
{
    public static class MvcMetrics
    {
        private static readonly ConcurrentDictionary<string, ControllerActionPerformanceCounter> Counters;

        static MvcMetrics()
        {
            Counters = new ConcurrentDictionary<string, ControllerActionPerformanceCounter>();
        }

        public static void RecordActionDuration(string instanceName, TimeSpan duration)
        {
            var counters = GetInstanceCounter(instanceName);
            if (counters != null)
            {
                counters.RecordDuration(duration);
            }
        }

        private static ControllerActionPerformanceCounter GetInstanceCounter(string instance)
        {
            // Null or empty names are ignored. Under concurrent first use, GetOrAdd may run the
            // factory more than once, but only one counter is stored and every caller gets that
            // one.
            return string.IsNullOrEmpty(instance) ? null : Counters.GetOrAdd(instance, CreateInstanceCounter);
        }

        private static ControllerActionPerformanceCounter CreateInstanceCounter(string instance)
        {
            return new ControllerActionPerformanceCounter(instance);
        }
    }
}

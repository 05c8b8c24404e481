using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.PeriodicTasks;
using com.obrotro.wing.core;
using com.obrotro.wing.core.HealthStatus;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.WING.Adaptors;
using static Obrotro.DeliveryServices.CoreUtilities.TimeExtensions;

namespace Obrotro.DeliveryServices.WING
{
    /// <summary>
    /// This controller calls the WingNet to see whether one or more XenApp servers are up or down.
    /// </summary>
    public class FarmHealthChecker : IPeriodicTask
    {
		/// <summary>
		/// The proxies that can provide ServerHealthStatus for this farm
		/// </summary>
		private readonly List<IFarmHealthMonitor> monitors;

		/// <summary>
		/// Initializes a new instance of the <see cref="FarmHealthChecker"/>
		/// </summary>
		public FarmHealthChecker(IEnumerable<IMpsSource> sources)
        {
            // Only enabled sources that can report farm health are kept; a null source list means
            // no monitors.
            monitors = (sources ?? Enumerable.Empty<IMpsSource>())
                .OfType<IFarmHealthMonitor>()         // --  exclude the items that don't implement the monitor interface
                .Where(monitor => monitor.Enabled)    // --  exclude not enabled ones
                .ToList();

            // Fixed at construction, so monitors enabled later are not picked up.
            Enabled = monitors.Any();                 // -- Enabled state is calculated based on whether any monitors enabled
            
            // PollingPeriod is calculated based on whether any monitors enabled, if none is enabled, according to this formula
            // polling period is set to one day to avoid checking frequently when no monitor is enabled
            Period = Enabled ? monitors.Min(m => m.PollingPeriod) :  1.Days();

            // The first poll happens after one Period has passed, not at startup.
            RunBeforeFirstWait = false;

            Tracer.WriteVerbose("FarmHealthCheck Enabled={0} Monitoring {1} farms, Polling period:{2}s", 
                Enabled, monitors.Count, Math.Round(Period.TotalSeconds));
        }

        /// <summary>
        /// The tracer
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

		/// <summary>
		/// Whether the <see cref="FarmHealthChecker"/> is enabled.
		/// </summary>
		public bool Enabled { get; private set; }

		/// <summary>
		/// The Polling period for the FarmHealthChecker
		/// </summary>
		public TimeSpan Period { get; private set; }

		/// <summary>
		/// WhetherPerformTask should be run immediately before the first wait.
		/// </summary>
		public bool RunBeforeFirstWait { get; private set; }

		/// <summary>
		/// Perform the query to the WingNet
		/// </summary>
		public void PerformTask()
        {
            // We don't iterate over the farms and perform a WingNet query for each one because that would batch up and take too long
            // We could iterate over the farms and send each query in a separate command.
            // The overhead of iterating over the farms and creating the list of query requests is probably about the same as
            // iterating over the query responses and associating them with the right farm.
            // The relative complexity of creating the list of query responses probably makes it simpler to focus on that

            if (!monitors.Any())
            {
                Tracer.WriteVerbose("FarmHealthChecker - nothing to monitor.");
                return;
            }

            Tracer.WriteVerbose("Run FarmHealthChecker...");

            // All farms are queried at once, so the run takes about as long as the slowest farm,
            // not the sum of all.
            var tasks = monitors.Select(source => source.FindCurrentHealthStatusAsync()).ToArray();

            // If any query faults, WaitAll throws an AggregateException and nothing is logged for
            // the farms that did answer.
            Task.WaitAll(tasks);

            StringBuilder debugInfo = new StringBuilder();

            foreach (var task in tasks)
            {
                FarmHealthStatus farmHealth = task.Result;
                debugInfo.AppendFormat("Farm: {0}", farmHealth.Name); debugInfo.AppendLine();

                foreach (var serverStatus in farmHealth.ServerHealthStatuses)
                {
                    string health = serverStatus.Healthy ? "Up" : "Down";
                    // An unknown leasing state is logged as "<unknown>" rather than an empty
                    // value.
                    string leasingStatus = serverStatus.LeasingStatus.HasValue ? serverStatus.LeasingStatus.ToString() : "<unknown>";

                    debugInfo.AppendFormat("  Server: {0} {1} (LeasingStatus:{2})", serverStatus.Name, health, leasingStatus);
                    debugInfo.AppendLine();
                }
            }

            Tracer.WriteVerbose(debugInfo.ToString());
        }
    }
}

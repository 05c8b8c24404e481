/*
 * Keeps a cached status list for a fixed set of service names and refreshes it on a timer instead
 * of on each request. The constructor copies the names, builds a timer through the factory and
 * runs one refresh at once, so a list exists before the first tick. Each refresh matches names
 * against the provider's full snapshot, builds a new list and swaps it in whole.
 * GetSFServicesStatus returns whichever list was stored last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.ServiceMonitor.Contract;
using Obrotro.DeliveryServices.ServiceMonitor.Interfaces;

namespace Obrotro.DeliveryServices.ServiceMonitor.Monitor
{
    public class ServiceMonitor : IServiceMonitor
    {
        /// <summary>
        /// Milliseconds between refreshes, so 30000 is 30 seconds, counted from the point where the
        /// previous refresh turns the one-shot timer back on.
        /// </summary>
        private const int TimerInterval = 30000;

        private List<ServiceStatus> servicesStatus;
        private readonly object locker = new object();

        public ServiceMonitor(IEnumerable<string> serviceNames, ITimerFactory timerFactory, IServiceInfoProvider serviceInfoProvider)
        {
            if (serviceNames == null)
            {
                throw new ArgumentNullException("serviceNames");
            }

            if (timerFactory == null)
            {
                throw new ArgumentNullException("timerFactory");
            }

            if (serviceInfoProvider == null)
            {
                throw new ArgumentNullException("serviceInfoProvider");
            }

            ServiceNames = new List<string>(serviceNames);
            ServiceInfoProvider = serviceInfoProvider;
            // Starts empty rather than null, so if the first refresh throws, readers get an empty
            // list.
            ServicesStatus = new List<ServiceStatus>();

            ITimer timer = timerFactory.CreateTimer();
            timer.Elapsed += UpdateServiceStatus;
            timer.Interval = TimerInterval;
            Timer = timer;

            UpdateServiceStatus(Timer);
        }

        private List<string> ServiceNames { get; set; }

        private ITimer Timer { get; set; }

        private IServiceInfoProvider ServiceInfoProvider { get; set; }

        /// <summary>
        /// Refreshes run on the timer's thread while reads come from callers, so the lock guards
        /// the reference swap. Refresh replaces the list and never edits it, so a reader holding an
        /// older list is not affected.
        /// </summary>
        private List<ServiceStatus> ServicesStatus
        {
            get
            {
                lock (locker)
                {
                    return servicesStatus;
                }
            }

            set
            {
                lock (locker)
                {
                    servicesStatus = value;
                }
            }
        }

        public List<ServiceStatus> GetSFServicesStatus()
        {
            Logger.TraceVerbose("[ServiceMonitor::GetSFServiceStatus] Returning entries");
            return ServicesStatus;
        }

        private void UpdateServiceStatus(ITimer timer)
        {
            Logger.TraceVerbose("[ServiceMonitor::UpdateServiceStatus] Timer fired");
            try
            {
                List<ServiceInfo> allServices = ServiceInfoProvider.GetServices().ToList();
                List<ServiceStatus> tempServicesStatus = new List<ServiceStatus>();

                foreach (string serviceName in ServiceNames)
                {
                    // The name match ignores case. Names missing from the snapshot are skipped, so
                    // asking for three names when one is not installed gives two entries.
                    ServiceInfo svcInfo = allServices.FirstOrDefault(svc => serviceName.Equals(svc.Name, StringComparison.OrdinalIgnoreCase));

                    if (svcInfo != null)
                    {
                        tempServicesStatus.Add(new ServiceStatus(svcInfo.Name, svcInfo.IsRunning ? "running" : "stopped"));
                    }
                }

                ServicesStatus = tempServicesStatus;
            }
            catch (Exception ex)
            {
                // On failure the assignment above is skipped and the previous list stays, so
                // readers keep the last good status.
                Logger.LogCollectionException(ex);
                Logger.TraceError(string.Format("[ServiceMonitor::UpdateServiceStatus] Exception: {0}", ex));
            }

            Logger.TraceVerbose("[ServiceMonitor::UpdateServiceStatus] Service Status: ");
            foreach (ServiceStatus status in ServicesStatus)
            {
                Logger.TraceVerbose("[ServiceMonitor::UpdateServiceStatus] {0} is {1}", status.Name, status.Status);
            }

            // Turns the timer back on after every refresh, whether it succeeded or failed. With
            // the one-shot timer this schedules the next run, and the constructor's call starts
            // the first cycle.
            timer.Enabled = true;
        }
    }
}

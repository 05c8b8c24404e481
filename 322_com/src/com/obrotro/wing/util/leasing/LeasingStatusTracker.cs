/*
 * Tracks a LeasingStatus for each service in a timed cache and reduces the statuses of a fixed
 * service list to one best status. Assigning Working removes the service's entry. Any other status
 * is stored with the expiry configured for that status, and a service with no entry reads as
 * Working. GetBestStatus reads every listed service through the indexer and passes the array to
 * LeasingStatusUtilities.GetBestStatus, which takes the minimum.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.wi.types;
using Obrotro.DeliveryServices.CoreUtilities;
using PublicAPI.coreapi;
using PublicAPI.WingAPI.config;

namespace com.obrotro.wing.util.leasing
{
    /// <summary>
    /// Behaves like a dictionary. Set or clear the LeasingStatus of a service, and call GetBestStatus to 
    /// get the best status across all the services.
    /// </summary>
    public class LeasingStatusTracker<TService> where TService : class
    {
        private static readonly Tracer Tracer = WingTraceHelper.Tracer;
        private readonly TimedCache<TService, LeasingStatus> serviceStatuses = new TimedCache<TService, LeasingStatus>(TimeSpan.FromMinutes(5));

        /// <summary>
        /// Only Failed, Leasing and PendingFailed have expiries. When the setter is given any other
        /// status except Working, it looks that status up here and the dictionary indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<LeasingStatus, TimeSpan> statusDurations;
        private readonly ReadOnlyCollection<TService> services;

        public LeasingStatusTracker(IEnumerable<TService> services) : this(new LeasingConfiguration(), services)
        {
        }

        /// <summary>
        /// Monitors the leasing status of a set of services and determines the best status across all services.
        /// </summary>
        /// <param name="configuration">The leasing configuration with expirations for different statuses</param>
        /// <param name="services">The collection of services to monitor</param>
        public LeasingStatusTracker(LeasingConfiguration configuration, IEnumerable<TService> services)
        {
            if (services == null)
            {
                throw new ArgumentNullException("services");
            }

            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            // The sequence is copied into a list, so later changes to the caller's sequence do not
            // change which services are tracked or reported.
            this.services = new ReadOnlyCollection<TService>(services.ToList());

            // Example: with an ExpiryFailed of 60 seconds, a service set to Failed is stored in
            // the cache with a 60-second duration.
            statusDurations = new Dictionary<LeasingStatus, TimeSpan>
                          {
                              {LeasingStatus.Failed, configuration.ExpiryFailed},
                              {LeasingStatus.Leasing, configuration.ExpiryLeasing},
                              {LeasingStatus.PendingFailed, configuration.ExpiryPending},
                          };

            // Checked first so the expiry values are formatted only when verbose tracing is on.
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("Leasing expiry values Leasing:{0}s Failed:{1}s Pending:{2}s",
                    configuration.ExpiryLeasing.TotalSeconds,
                    configuration.ExpiryFailed.TotalSeconds,
                    configuration.ExpiryPending.TotalSeconds);
            }
        }

        public ReadOnlyCollection<TService> Services
        {
            get { return services; }
        }

        /// <summary>
        /// Gets or sets the leasing status of the specified service. Returns Working if the service is not contained.
        /// </summary>
        public LeasingStatus this[TService service]
        {
            // A service that was never set, or was last set to Working, reads as Working; this
            // holds even for services outside the list.
            get
            {
                LeasingStatus result;
                if (!serviceStatuses.TryGetValue(service, out result))
                {
                    return LeasingStatus.Working;
                }
                return result;
            }
            set
            {
                // Working is represented by the absence of an entry rather than a stored value, so
                // removing the entry is enough.
                if (value == LeasingStatus.Working)
                {
                    serviceStatuses.Remove(service);
                }
                else
                {
                    serviceStatuses.Set(service, value, statusDurations[value]);
                }
            }
        }

        public LeasingStatus GetBestStatus()
        {
            // Only the constructor's services are considered; statuses set for any other service
            // through the indexer do not count.
            var allStatuses = services.Select(service => this[service]).ToArray();
            // Working is passed as the default, so an empty service list yields Working.
            var bestStatus = LeasingStatusUtilities.GetBestStatus(allStatuses, LeasingStatus.Working);
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("Best status {0} found from values:{1}", bestStatus, allStatuses.ToArrayString(","));
            }
            return bestStatus;
        }

        /// <summary>
        /// Each line reads address-or-name|status|expiry description. Services that implement
        /// ILeasingReporter are shown by their LeasingServiceAddress, and all others by ToString.
        /// </summary>
        public override string ToString()
        {
            return services.Select(service => string.Format("{0}|{1}|{2}", 
                                                            service is ILeasingReporter ? ((ILeasingReporter)service).LeasingServiceAddress : service.ToString(), 
                                                            this[service],
                                                            serviceStatuses.GetExpiryTraceDescription(service)))
                            .ToArrayString(Environment.NewLine);
        }
    }
}

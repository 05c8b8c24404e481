using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace com.obrotro.wing.util.serviceselector
{
    using com.obrotro.wing.util.leasing;
    using global::Utilities;
    using PublicAPI.coreapi;

    /// <summary>
    /// Holds the fixed set of services plus pool-wide failure state shared by every selector it
    /// creates.
    /// </summary>
    public class ServicePool<TService>
        where TService : class
    {
        private static readonly Tracer tracer = WingTraceHelper.Tracer;

        private static readonly TimeSpan DefaultAllFailedBypassDuration = TimeSpan.FromSeconds(10);

        private static readonly TimeSpan MinimumAllFailedBypassDuration = TimeSpan.FromSeconds(10);

        private static readonly TimeSpan DefaultBypassDuration = TimeSpan.FromHours(1);

        private static readonly TimeSpan MinimumBypassDuration = TimeSpan.FromSeconds(10);

        /// <summary> The type of the service selector, i.e., Failover/LoadBalancer </summary>
        private readonly ServiceSelectorType type;

        /// <summary> The duration for which the service is bypassed post failure </summary>
        private readonly TimeSpan bypassDuration;

        /// <summary> The set containing services that have failed in the recent past </summary>
        private readonly TimedSet<TService> failedServices;

        /// <summary> The duration for which <em>all</em> services are bypassed post failure.
        /// This duration supercedes the bypass duration, i.e., if all services have failed
        /// then we wait for the allFailedBypassDuration irrespective of bypass duration for the
        /// service. If this is lesser than the bypass duration then the former is reset to 
        /// the latter.
        /// </summary>
        private readonly TimeSpan allFailedBypassDuration;

        /// <summary> Filtering function to identify allowed services </summary>
        private readonly Func<TService, bool> allowedFilter;

        /// <summary> The leasing status tracker for the service collection </summary>
        private readonly LeasingStatusTracker<TService> leasingTracker;

        /// <summary>
        /// The maximum number of servers a request will attempt to use before giving up and assuming that all servers are down
        /// </summary>
        private readonly int maxFailedServersPerRequest;

        /// <summary>
        /// Gets the collection of <typeparamref name="TService"/> services 
        /// handled by this <see cref="ServicePool{T}"/>
        /// </summary>
        public ReadOnlyCollection<TService> AllServices { get; private set; }

        /// <summary>
        /// Creates a new <see cref="ServicePool{T}"/>
        /// </summary>
        /// <param name="type">The type of service selector</param>
        /// <param name="services">The set of services handled by this pool</param>
        /// <param name="bypassDuration">The duration for which a service is not used after failure</param>
        /// <param name="allFailedBypassDuration">The duration for which the services are not used once they have 
        /// unanimously failed. This is used when the service bypass duration is low so that the services aren't
        /// attempted in quick succession.</param>
        /// <param name="filteringFunction"></param>
        /// <param name="leasingTracker"></param>
        /// <param name="maxFailedServersPerRequest"></param>
        /// <exception cref="ArgumentNullException">If <code>services</code> is null</exception>
        /// <exception cref="ArgumentOutOfRangeException">Either if no <code>services</code> were supplied or at least
        /// one of the services was null.</exception>
        public ServicePool(
            ServiceSelectorType type,
            IEnumerable<TService> services,
            TimeSpan? bypassDuration = null,
            TimeSpan? allFailedBypassDuration = null,
            Func<TService, bool> filteringFunction = null,
            LeasingStatusTracker<TService> leasingTracker = null, 
            int maxFailedServersPerRequest = 0)
        {
            if (services == null)
            {
                throw new ArgumentNullException("services");
            }

            List<TService> serviceList = services.ToList();

            // Empty input and a null entry are both rejected with ArgumentOutOfRangeException.
            bool isListEmpty = (serviceList.Count == 0) || serviceList.Any(IsNull);

            if (isListEmpty)
            {
                throw new ArgumentOutOfRangeException("services");
            }

            AllServices = new ReadOnlyCollection<TService>(serviceList);
            
            this.leasingTracker = leasingTracker;

            // Values below the minimum are raised to it, so a zero bypass becomes 10 seconds; the
            // default is 1 hour.
            this.bypassDuration = Max(bypassDuration ?? DefaultBypassDuration, MinimumBypassDuration);
            
            this.allFailedBypassDuration = Max(allFailedBypassDuration ?? DefaultAllFailedBypassDuration,
                MinimumAllFailedBypassDuration);

            // Failed services leave this set after the bypass duration, or sooner after
            // allServicesDown.
            failedServices = new TimedSet<TService>(this.bypassDuration);

            this.maxFailedServersPerRequest = maxFailedServersPerRequest;

            this.type = type;

            allowedFilter = filteringFunction;

            tracer.WriteInformation(
                "Creating service pool Service:{0} LoadBalancing:{1} Bypass:{2} AllFailedBypass:{3}",
                typeof(TService), type, this.bypassDuration, this.allFailedBypassDuration);
        }

        /// <summary>
        /// Gets the service selector that encapsulates the service pool.
        /// </summary>
        /// <returns>service selector <see cref="ServiceSelector{TService}"/></returns>
        public ServiceSelector<TService> getServiceSelector()
        {
            if (tracer.TraceVerbose)
            {
                tracer.WriteVerbose(ToString());
            }

            // A fresh ordering is built per selector, so load-balancing order is reshuffled for
            // each request.
            var orderedServices = GenerateOrderedServices();

            // A maxFailedServersPerRequest of 0, the default, means unlimited failures for the
            // selector.
            return new ServiceSelectorImpl<TService>(this, maxFailedServersPerRequest, orderedServices);
        }

        /// <summary>
        /// Method that applies the configured allowed filter 
        /// to determine availability of a service
        /// </summary>
        internal bool IsServiceAllowed(TService service)
        {
            bool result;

            if (allowedFilter != null)
            {
                result = allowedFilter(service);
            }
            else
            {
                // if no filter is specified we assume 
                // all the services in the config are allowed
                result = true;
            }

            return result;
        }

        /// <seealso cref="ServiceSelector{TService}.getService"/>
        public bool isFailed(TService service)
        {
            return failedServices.Contains(service);
        }

        /// <seealso cref="ServiceSelector{TService}.markFailed"/>
        public void markFailed(TService service)
        {
            failedServices.Add(service);
        }

        public void markRecovered(TService service)
        {
            failedServices.Remove(service);
        }

        /// <summary>
        /// Method to mark all services down which in effect reduces the timeout.
        /// </summary>
        internal void allServicesDown()
        {
            // Cuts the remaining bypass of failed services to the all-failed duration (default 10
            // seconds), so a fully failed pool recovers sooner than the 1-hour default.
            failedServices.ReduceTimeout(allFailedBypassDuration);
        }

        [Localizable(false)]
        public override string ToString()
        {
            return string.Format("Service Pool:\n{0}", AllServices.Select(ToString).ToArrayString(Environment.NewLine));
                
        }

        /// <summary>
        /// Converts object to string under presumption that it is a <see cref="ILeasingReporter"/>
        /// NB: core-api doesn't include ILeasingReporter.LeasingServiceAddress in the PublicAPI.
        /// This is supposed to return the address of the service that the interface pertains to.
        /// </summary>
        /// <param name="service">The leasing reporter service.</param>
        /// <returns>The address if the interface can be cast, the name of the cast type otherwise.</returns>
        private string ToString(TService service)
        {
            string serviceAddress = service == null ? "<null>" : service.ToString();
            // Services that report leasing show their leasing address instead of ToString().
            if (((object)service) is ILeasingReporter)
            {
                serviceAddress = ((PublicAPI.coreapi.ILeasingReporter)(object)service).LeasingServiceAddress;
            }

            bool isServiceFailed = failedServices.Contains(service);

            return string.Format("{0}|{1}", serviceAddress, isServiceFailed ? "Failed" : "Working");
        }

        private List<TService> GenerateOrderedServices()
        {
            // A leasing tracker switches ordering to use each service's leasing status instead of
            // plain or random order.
            if (leasingTracker != null)
            {
                return GenerateLeasingOrderedServices();
            }

            return GenerateNonLeasingOrderedServices();
        }

        private List<TService> GenerateLeasingOrderedServices()
        {
            IEnumerable<ServiceWithStatus<TService>> servicesWithStatus =
                AllServices.Select(service => new ServiceWithStatus<TService>(service, leasingTracker[service]));

            List<TService> orderedServices;
            switch (type)
            {
                case ServiceSelectorType.Failover:
                    orderedServices = LeasingStatusUtilities.GetServicesInFailoverOrder(servicesWithStatus);
                    break;

                case ServiceSelectorType.LoadBalancer:
                    orderedServices = LeasingStatusUtilities.GetServicesInLoadBalanceOrder(servicesWithStatus);
                    break;

                default:
                    throw new ArgumentException("Invalid ServiceSelectorType");
            }
            
            if (tracer.TraceVerbose)
            {
                tracer.WriteVerbose(
                    "LeasingAware {0}:\nServices:\n{1}\nOrdered:\n{2}",
                    type,
                    leasingTracker,
                    orderedServices.Select(serv =>
                        serv is ILeasingReporter ? 
                        ((ILeasingReporter)serv).LeasingServiceAddress : serv.ToString())
                        .ToArrayString(Environment.NewLine));
            }

            return orderedServices;
        }

        private List<TService> GenerateNonLeasingOrderedServices()
        {
            switch (type)
            {
                case ServiceSelectorType.Failover:
                    // Failover always tries services in configured order, so the first healthy one
                    // wins.
                    return AllServices.ToList();

                case ServiceSelectorType.LoadBalancer:
                    // Load balancing spreads requests by shuffling the whole list on each call.
                    return RandomUtilities.GetInRandomOrder(AllServices).ToList();

                default:
                    throw new ArgumentException("Invalid ServiceSelectorType");
            }
        }

        private static TimeSpan Max(TimeSpan timeSpan1, TimeSpan timeSpan2)
        {
            return timeSpan1 >= timeSpan2 ? timeSpan1 : timeSpan2;
        }

        private static bool IsNull<T>(T value)
            where T : class
        {
            return null == value;
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using com.obrotro.wing.core;
using com.obrotro.wing.util.leasing

    ;
using config.config;
using com.obrotro.wi.types;

namespace PublicAPI.coreapi
{
    /// <summary>
    /// Holds farm configurations and resolves behavior for aggregated Farm configuration.
    /// </summary>
    public class FarmsCollection
    {

        private readonly LoadBalanceMode loadBalanceMode;
        private readonly Dictionary<IProvider, IMpsSource> farmSources;
        private readonly List<IProvider> farms;

        /// <summary>
        /// Creates a new farm collection.
        /// </summary>
        /// <param name="farms">Collection/list of farms.</param>
        /// <param name="loadBalanceMode">How to organize Backup of the farms</param>
        public FarmsCollection(List<IProvider> farms, LoadBalanceMode loadBalanceMode)
        {
            // A null farm list becomes empty, so Farms is never null.
            this.farms = farms ?? new List<IProvider>();
            this.loadBalanceMode = loadBalanceMode;
            // Source lookup happens once, at construction. Repeating the same farm, or a null
            // farm, makes ToDictionary throw.
            farmSources = this.farms.ToDictionary(farm=>farm, FindSource);
        }

        /// <summary>
        /// List of farms
        /// </summary>
        public List<IProvider> Farms
        {
            get
            {
                return farms;
            }
        }

        /// <summary>
        /// Gets the farms based on the loadbalance mode.
        /// </summary>
        /// <returns>Ordered farms</returns>
        public IEnumerable<IProvider> GetOrderedFarms()
        {
            // Lazy: each farm's leasing status is read when the result is enumerated, not when
            // this method is called.
            var statusAware = Farms.Select(farm => new ServiceWithStatus<IProvider>(farm, GetStatus(farm)));

            switch (loadBalanceMode)
            {
                case LoadBalanceMode.Failover:
                    return statusAware.GetServicesInFailoverOrder();
                case LoadBalanceMode.LoadBalanced:
                    return statusAware.GetServicesInLoadBalanceOrder();
                // Any other mode value falls back to failover order.
                default:
                    return statusAware.GetServicesInFailoverOrder();
            }

        }

        /// <summary>
        /// Gets Leasing status for given farm.
        /// </summary>
        /// <param name="farm">Farm provider.</param>
        /// <returns>Farm available status</returns>
        private LeasingStatus GetStatus(IProvider farm)
        {
            return GetStatus(farmSources.GetOrDefault(farm));
        }

        private LeasingStatus GetStatus(IMpsSource source)
        {
            if (source == null)
            {
                // A farm with no IMpsSource in its chain is treated as Working, so ordering never
                // demotes it.
                return LeasingStatus.Working;
            }

            return source.LeasingStatus;
        }

        private static IMpsSource FindSource(IProvider farm)
        {
            // Takes the first IMpsSource in depth-first order, or null if the chain has none.
            var result = ProviderUtilities.FindProvidersByType<IMpsSource>(farm).FirstOrDefault();
            return result;
        }
    }
}

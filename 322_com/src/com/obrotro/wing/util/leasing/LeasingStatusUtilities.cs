/*
 * Orders services for connection attempts by their leasing status. Services at Leasing or lower
 * are grouped by status, with the groups in ascending order. The groups are then flattened either
 * in input order (failover) or with each group shuffled on its own (load balance), so a better
 * status always comes first. Services above Leasing are left out. The exception is when no service
 * is at Leasing or lower: then one random PendingFailed service, or failing that a Failed one, is
 * returned alone.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.wing.util.leasing;
using com.obrotro.wi.types;
using Obrotro.DeliveryServices.CoreUtilities;
using PublicAPI.coreapi;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using PublicAPI.WingAPI.config;

namespace com.obrotro.wing.util.leasing
{
    public static class LeasingStatusUtilities
    {
        public static List<TService> GetServicesInFailoverOrder<TService>(this IEnumerable<ServiceWithStatus<TService>> servicesWithStatuses)
        {
            return GetServicesToUseByLeasedState(servicesWithStatuses).SelectMany(x => x).ToList();
        }

        public static List<TService> GetServicesInLoadBalanceOrder<TService>(this IEnumerable<ServiceWithStatus<TService>> servicesWithStatuses)
        {
            return GetServicesToUseByLeasedState(servicesWithStatuses).SelectMany(x => Utilities.RandomUtilities.GetInRandomOrder(x)).ToList();
        }

        private static List<List<TService>> GetServicesToUseByLeasedState<TService>(IEnumerable<ServiceWithStatus<TService>> servicesWithStatuses)
        {
            var serviceList = servicesWithStatuses.ToList();
            // An empty input skips the fallback and gets an empty list from the query below.
            if (serviceList.Count > 0)
            {
                // If no service is working or leasing, try a single non-working service
                if (!serviceList.Any(services => services.Status <= LeasingStatus.Leasing))
                {
                    // Example: A Failed and B PendingFailed gives just [B]. If neither a
                    // PendingFailed nor a Failed service exists, this returns null and the query
                    // below yields an empty list.
                    var serviceToTry = GetANonWorkingServiceToTry(serviceList);
                    if (serviceToTry != null)
                    {
                        return new List<List<TService>> { new List<TService> { serviceToTry.Service } };
                    }
                }
            }
            
            // Example: A Working, B Leasing, C Failed and D Working give the groups [A, D] then
            // [B], with C dropped; within a group, services keep their input order.
            var servicesGroupedByStatus = (from serv in serviceList where serv.Status <= LeasingStatus.Leasing group serv by serv.Status into x orderby x.Key select x.Select(y => y.Service).ToList()).ToList();

            return servicesGroupedByStatus;
        }

        private static ServiceWithStatus<TService> GetANonWorkingServiceToTry<TService>(List<ServiceWithStatus<TService>> withStatusesList)
        {
            // PendingFailed is preferred over Failed, and the random order spreads retries across
            // services that failed in the same way.
            var withStatuses = Utilities.RandomUtilities.GetInRandomOrder(withStatusesList.Where(serv => serv.Status == LeasingStatus.PendingFailed)).ToList();
            if (withStatuses.Count == 0)
            {
                withStatuses = Utilities.RandomUtilities.GetInRandomOrder(withStatusesList.Where(serv => serv.Status == LeasingStatus.Failed)).ToList();
            }

            return withStatuses.FirstOrDefault();
        }


        /// <summary>
        /// Returns the lowest LeasingStatus from the collection. If the collection is empty returns the defaultValue.
        /// </summary>
        public static LeasingStatus GetBestStatus(IEnumerable<LeasingStatus> values, LeasingStatus defaultValue)
        {
            // A null sequence also returns the default; otherwise DefaultIfEmpty keeps Min from
            // running on an empty sequence, and the lowest enum value wins.
            return values == null ? defaultValue : values.DefaultIfEmpty(defaultValue).Min();
        }
    }

    /// <summary>
    /// Immutable pair of a service and the status it was observed with; it is the input to the
    /// ordering methods above.
    /// </summary>
    public class ServiceWithStatus<TService>
    {
        public ServiceWithStatus(TService service, LeasingStatus status)
        {
            Service = service;
            Status = status;
        }

        public TService Service { get; private set; }
        public LeasingStatus Status { get; private set; }

        public override string ToString()
        {
            return string.Format("Service:{0}, Status:{1}", Service, Status);
        }
    }
}

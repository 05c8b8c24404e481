using System.Collections.Concurrent;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WingImpl.Adaptors;

namespace com.obrotro.wing.util.serviceselector
{
    /// <summary>
    /// Selects a service based on its resiliency and failback
    /// </summary>
    public class ServiceSelectorImpl<TService> : ServiceSelector<TService>
        where TService : class
    {
        /// <summary> The service pool from which to get ordered services </summary>
        private readonly ServicePool<TService> pool;

        /// <summary> The orderedservices </summary>
        private readonly ConcurrentQueue<TService> orderedServices;

        /// <summary> The number of failed services permissible </summary>
        private readonly int maxFailedServiceCount;

        /// <summary> The number of services failed so far </summary>
        private int failedServiceCount;

        public ServiceSelectorImpl(
            ServicePool<TService> pool,
            int maxFailedServiceCount,
            IEnumerable<TService> initialOrdering)
        {
            this.pool = pool;
            // Zero or a negative value means no limit on failures per selector.
            this.maxFailedServiceCount = (maxFailedServiceCount < 1) ? int.MaxValue : maxFailedServiceCount;
            this.failedServiceCount = 0;
            // Each selector gets its own queue copy, so dequeuing here does not affect other
            // selectors from the same pool.
            orderedServices = new ConcurrentQueue<TService>(initialOrdering);
        }

        /// <summary>
        /// Gets the next service in line for us, returns null when we cannot find a service
        /// </summary>
        /// <returns>null if we ran out of services, otherwise the service <see cref="TService"/></returns>
        public TService getService(bool reduceBypassDuration = true)
        {
            // Once the per-selector failure limit is reached, no further service is handed out,
            // even if some remain queued.
            if (failedServiceCount >= this.maxFailedServiceCount)
            {
                return null;
            }

            TService service;
            bool foundService;
            // Failed or disallowed services are discarded permanently from this selector's queue,
            // not requeued.
            do
            {
                // keep trying to get the next available service till the queue is exhausted
                foundService = orderedServices.TryDequeue(out service);
            } while (foundService && !IsAvailable(service));
            
            // An exhausted queue shortens the pool-wide bypass so failed services become eligible
            // again sooner.
            if (!foundService && reduceBypassDuration)
            {
                pool.allServicesDown();
            }

            return service;
        }

        public bool isFailed(TService service)
        {
            return pool.isFailed(service);
        }

        public void markFailed(TService service)
        {
            pool.markFailed(service);
            // Interlocked keeps the count correct when several threads mark failures on the same
            // selector.
            System.Threading.Interlocked.Increment(ref failedServiceCount);
        }

        private bool IsAvailable(TService service)
        {
            return !isFailed(service) && pool.IsServiceAllowed(service);
        }
    }
}

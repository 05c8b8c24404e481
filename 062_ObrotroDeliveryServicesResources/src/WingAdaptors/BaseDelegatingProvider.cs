/*
 * Base for providers that wrap another IProvider. The constructor rejects a null inner provider,
 * subclasses reach it through Provider, and they implement both query methods themselves.
 */
using System;
using System.Threading.Tasks;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public abstract class BaseDelegatingProvider : IProvider
    {
        private readonly IProvider provider;

        protected BaseDelegatingProvider(IProvider provider)
        {
            if (provider == null) 
            {
                throw new ArgumentNullException("provider");
            }

            this.provider = provider;
        }
        
        protected IProvider Provider
        {
            get { return provider; }
        }
        
        // IProvider:
        public abstract Task<QueryResult> findResourcesAsync(Query query, Context env);
        public abstract QueryResult findResources(Query query, Context env);

        // IDisposable:
        public void Dispose()
        {
            // Disposing the wrapper also disposes the inner provider, so the wrapper takes
            // ownership of the provider it was given.
            provider.Dispose();
        }
    }
}

// The suite's own WCF client support (Obrotro.DeliveryServices.Wcf.Service), written from its callers:
// a pool of client proxies, so that concurrent requests each use a channel of their own.
namespace Obrotro.DeliveryServices.Wcf.Service
{
    using System;
    using System.Collections.Concurrent;
    using System.ServiceModel;

    using Obrotro.DeliveryServices.PerformanceCounters;
    using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;

    public sealed class ClientProxyPool<TChannel> : IDisposable
        where TChannel : class
    {
        private readonly Func<ClientBase<TChannel>> createProxy;
        private readonly ConcurrentBag<ClientBase<TChannel>> proxies = new ConcurrentBag<ClientBase<TChannel>>();
        private readonly Int64ItemsCounter cachedCounter;
        private readonly Int64ItemsCounter cacheFailureCounter;
        private readonly Int64ItemsCounter createdCounter;
        private volatile bool disposed;

        /// <param name="createProxy">Creates a new proxy when the pool holds none that is usable.</param>
        /// <param name="cachedCounter">Proxies held by the pool (optional).</param>
        /// <param name="cacheFailureCounter">Requests the pool could not serve from its cache (optional).</param>
        /// <param name="createdCounter">Proxies created (optional).</param>
        public ClientProxyPool(Func<ClientBase<TChannel>> createProxy, Int64ItemsCounter cachedCounter = null, Int64ItemsCounter cacheFailureCounter = null, Int64ItemsCounter createdCounter = null)
        {
            if (createProxy == null)
            {
                throw new ArgumentNullException("createProxy");
            }
            this.createProxy = createProxy;
            this.cachedCounter = cachedCounter;
            this.cacheFailureCounter = cacheFailureCounter;
            this.createdCounter = createdCounter;
        }

        /// <summary>
        /// Hands out a pooled proxy that is still usable, else a new one; null when none can be created.
        /// </summary>
        public ClientBase<TChannel> GetProxy()
        {
            ClientBase<TChannel> proxy;
            while (proxies.TryTake(out proxy))
            {
                UpdateCachedCount();
                if (proxy.State == CommunicationState.Opened || proxy.State == CommunicationState.Created)
                {
                    return proxy;
                }
                proxy.Abort();
            }

            Increment(cacheFailureCounter);
            try
            {
                proxy = createProxy();
            }
            catch (Exception e)
            {
                WcfConfigurationTracer.Tracer.WriteError("ClientProxyPool: failed to create a {0} proxy: {1}", typeof(TChannel).Name, e);
                return null;
            }
            if (proxy != null)
            {
                Increment(createdCounter);
            }
            return proxy;
        }

        /// <summary>
        /// Takes back a proxy after a successful call; one that is no longer open, or comes after Dispose, is aborted.
        /// </summary>
        public void ReturnProxy(ClientBase<TChannel> proxy)
        {
            if (proxy == null)
            {
                return;
            }
            if (disposed || proxy.State != CommunicationState.Opened)
            {
                proxy.Abort();
                return;
            }
            proxies.Add(proxy);
            UpdateCachedCount();
        }

        /// <summary>
        /// Aborts every pooled proxy; safe to call more than once and from a finalizer.
        /// </summary>
        public void Dispose()
        {
            disposed = true;
            ClientBase<TChannel> proxy;
            while (proxies.TryTake(out proxy))
            {
                proxy.Abort();
            }
        }

        private void UpdateCachedCount()
        {
            if (cachedCounter != null)
            {
                cachedCounter.SetValue(proxies.Count);
            }
        }

        private static void Increment(Int64ItemsCounter counter)
        {
            if (counter != null)
            {
                counter.Increment();
            }
        }
    }
}

/*
 * Wraps a pooled WCF client proxy behind the credential wallet interface. Each public operation
 * times itself with its own averaging counter and sends its service call through CallProxy.
 * CallProxy borrows a proxy from the pool, opens it if needed and runs the call, returning the
 * proxy to the pool only on success. On failure it logs, bumps the matching error counter and
 * hands back a fallback value instead of throwing. The constructor zeroes every counter before
 * building the pool, and disposal releases the pool and zeroes the pool counters again.
 */
using System;
using System.ServiceModel;

using Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration;
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.PerformanceCounters;
using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;
using Obrotro.DeliveryServices.Wcf.Configuration.Helpers;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.Wcf.Service;
using Obrotro.DeliveryServices.Wcf.Service.Abstractions;
using Obrotro.DeliveryServices.Wcf.Service.Helpers;
using System.Runtime.CompilerServices;

namespace Obrotro.DeliveryServices.CredentialWallet.ClientProxy
{
    public class CredentialWalletServiceAdapter : ClientProxyBase<CredentialWalletClientProxySettings, ICredentialWalletService>, ICredentialWallet, ICredentialWalletMonitoring, IDisposable
    {
        /// <summary>
        /// Passed to the base constructor for every instance of this adapter.
        /// </summary>
        private const CacheSetting CredentialWalletWcfCacheSetting = CacheSetting.AlwaysOn;
        private readonly ClientProxyPool<ICredentialWalletService> credentialWalletClientProxyPool;

        /// <summary>
        /// Every counter below is built from ClientCategory plus one of these base names.
        /// </summary>
        public const string ClientCategory = "Obrotro Credential Wallet WCF Client";
        public const string DeleteCounterBaseName = "Delete Entry";
        public const string StoreCounterBaseName = "Store Entry";
        public const string RetrieveCounterBaseName = "Retrieve Entry";
        public const string TimeoutCounterBaseName = "Timeouts";
        public const string CommsErrorCounterBaseName = "Communication Errors";
        public const string ClientProxyCacheCounterBaseName = "Client Proxy Cache Total";
        public const string ClientProxyFailureCacheCounterBaseName = "Client Proxy Cache Failures";
        public const string ClientProxyCreationCounterBaseName = "Client Proxies Created Total";
        public const string OtherErrorCounterBaseName = "Other Errors";

        // performance counters
        private readonly AveragingRateTotalCounter deleteEntryCounter = new AveragingRateTotalCounter(ClientCategory, DeleteCounterBaseName);
        private readonly AveragingRateTotalCounter storeEntryCounter = new AveragingRateTotalCounter(ClientCategory, StoreCounterBaseName);
        private readonly AveragingRateTotalCounter retrieveEntryCounter = new AveragingRateTotalCounter(ClientCategory, RetrieveCounterBaseName);
        private readonly Int64ItemsCounter timeoutCounter = new Int64ItemsCounter(ClientCategory, TimeoutCounterBaseName);
        private readonly Int64ItemsCounter commsErrorCounter = new Int64ItemsCounter(ClientCategory, CommsErrorCounterBaseName);
        private readonly Int64ItemsCounter otherErrorCounter = new Int64ItemsCounter(ClientCategory, OtherErrorCounterBaseName);
        private readonly Int64ItemsCounter proxyCacheCounter = new Int64ItemsCounter(ClientCategory, ClientProxyCacheCounterBaseName);
        private readonly Int64ItemsCounter proxyFailureCacheCounter = new Int64ItemsCounter(ClientCategory, ClientProxyFailureCacheCounterBaseName);
        private readonly Int64ItemsCounter proxiesCreatedCounter = new Int64ItemsCounter(ClientCategory, ClientProxyCreationCounterBaseName);

        public CredentialWalletServiceAdapter(CredentialWalletClientProxySettings clientSettings)
            : base(clientSettings, CredentialWalletWcfCacheSetting)
        {
            // The field initializers have already created the counters, so these calls only reset
            // their values and each adapter starts its totals at zero.
            deleteEntryCounter.SetTotalItems(0L);
            storeEntryCounter.SetTotalItems(0L);
            retrieveEntryCounter.SetTotalItems(0L);
            timeoutCounter.SetValue(0L);
            commsErrorCounter.SetValue(0L);
            otherErrorCounter.SetValue(0L);
            proxyCacheCounter.SetValue(0L);
            proxyFailureCacheCounter.SetValue(0L);
            proxiesCreatedCounter.SetValue(0L);

            // The pool calls this factory with ClientSettings.Endpoint whenever it needs a new
            // proxy, and it is handed the three pool counters to update.
            credentialWalletClientProxyPool = new ClientProxyPool<ICredentialWalletService>(() => CreateClient(ClientSettings.Endpoint), proxyCacheCounter, proxyFailureCacheCounter, proxiesCreatedCounter);
        }

        protected override ClientBase<ICredentialWalletService> CreateClient(IClientEndpoint endpoint)
        {
            // CallProxy casts pooled proxies back to CredentialWalletServiceProxy, so this must
            // keep returning that type or every call takes the null-proxy branch.
            return new CredentialWalletServiceProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
        }

        /// <summary>
        /// errorResult is what the caller gets on any failure, and each call site passes an
        /// explicit caller name for the trace text. The loop only repeats after a closed-pipe
        /// CommunicationException.
        /// </summary>
        private TResult CallProxy<TResult>(Func<CredentialWalletServiceProxy, TResult> action, TResult errorResult = default(TResult), [CallerMemberName] string caller = "")
        {
            while (true)
            {
                // Using as gives null both when the pool yields nothing and when it yields a proxy
                // of another type.
                CredentialWalletServiceProxy proxy = credentialWalletClientProxyPool.GetProxy() as CredentialWalletServiceProxy;

                if (proxy == null)
                {
                    WcfConfigurationTracer.Tracer.WriteError("{0}: Other Exception: Failed to create or find cached proxy", caller);
                    otherErrorCounter.Increment();
                    return errorResult;
                }
                try
                {
                    // Pooled proxies may already be open, so Open is only called when the state is
                    // not Opened.
                    if (proxy.State != CommunicationState.Opened)
                    {
                        proxy.Open();
                    }

                    var result = action(proxy);
                    // The proxy goes back to the pool only after the action has completed without
                    // throwing.
                    credentialWalletClientProxyPool.ReturnProxy(proxy);
                    proxy = null;

                    return result;
                }
                catch (TimeoutException e)
                {
                    // An aborted proxy is not returned to the pool, so a later call gets a
                    // different one.
                    proxy.Abort();
                    WcfConfigurationTracer.Tracer.WriteError("{0}: Timeout exception: {1}", caller, e);
                    timeoutCounter.Increment();
                    return errorResult;
                }
                catch (CommunicationException e)
                {
                    proxy.Abort();
                    WcfConfigurationTracer.Tracer.WriteError("{0}: Communication exception: {1}", caller, e);
                    commsErrorCounter.Increment();
                    // Retry this call if the exception was caused by a closed pipe (app domain recycled when using named pipes with a cached proxy).
                    if (!e.IsPipeClosedException())
                    {
                        // A closed-pipe exception skips this return, leaves the catch and loops to
                        // take another proxy from the pool.
                        return errorResult;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions here include those thrown inside the action itself. Only a
                    // faulted proxy is aborted.
                    if (proxy.State == CommunicationState.Faulted)
                    {
                        proxy.Abort();
                    }
                    WcfConfigurationTracer.Tracer.WriteError("{0}: Other exception: {1}", caller, e);
                    otherErrorCounter.Increment();
                    return errorResult;
                }
            }
        }

        #region ICredentialWallet Members
        public WalletRecord Store(Byte[] encryptedPassword, TimeSpan lifetime)
        {
            // The stopwatch wraps the whole CallProxy, so failed calls and retries are timed as
            // well.
            using (new OperationStopWatch(storeEntryCounter))
            {
                // On failure the caller gets default(WalletRecord) rather than an exception.
                return CallProxy(proxy => proxy.Store(encryptedPassword, lifetime), caller:"Store");
            }

        }

        public Entry this[Index index]
        {
            get
            {
                // The null check runs before the stopwatch starts, so a bad argument is neither
                // timed nor sent to the service.
                if (null == index)
                    throw new ArgumentNullException("index");

                using (new OperationStopWatch(retrieveEntryCounter))
                {
                    return CallProxy(proxy =>
                        {
                            // The service is given InnerIndex.CloneArrary() rather than InnerIndex
                            // itself.
                            var record = proxy.Retrieve(index.InnerIndex.CloneArrary());
                            // If building the Entry throws, the general catch in CallProxy handles
                            // it and the indexer yields default(Entry).
                            return new Entry(record.Expires, record.EncryptedPassword);
                        },
                    caller: "Item");
                }
            }
        }

        public void Delete(Index index)
        {
            if (null == index)
                throw new ArgumentNullException("index");

            using (new OperationStopWatch(deleteEntryCounter))
            {
                // The dummy result of 0 is discarded, so a failed delete shows up only in the
                // counters and the trace.
                CallProxy(proxy =>
                {
                        proxy.Delete(index.InnerIndex.CloneArrary());
                        return 0;
                }, 0, "Delete");
            }
        }

        public long NumberOfEntries
        {
            get
            {
                // On failure this returns -1, which a real entry count cannot produce.
                return CallProxy(proxy => proxy.NumberOfEntries(), -1L, "NumberOfEntries");
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the pooled proxies and resets the pool counters.
        /// </summary>
        public void Dispose()
        {
            DisposeClientProxyCache();
        }

        ~CredentialWalletServiceAdapter()
        {
            // Performs the same cleanup as Dispose when the object is collected.
            DisposeClientProxyCache();
        }

        private void DisposeClientProxyCache()
        {
            credentialWalletClientProxyPool.Dispose();
            // Ensure that key counters get a clean re-start
            proxyCacheCounter.SetValue(0L);
            // Only the three pool counters are reset here. The operation and error counters keep
            // their values.
            proxyFailureCacheCounter.SetValue(0L);
            proxiesCreatedCounter.SetValue(0L);
        }
        #endregion
    }
}

/*
 * Calls the subscriptions synchroniser service over WCF through proxies built from the configured
 * endpoint. CreateClient builds each proxy with an address header that carries the store front's
 * host name. That name is read from the framework registry on first use and cached for the whole
 * process. Each service method gets a proxy from the inherited GetClientProxy, makes one call,
 * then closes the proxy. A WCF fault is logged and rethrown as a synchroniser exception, and any
 * proxy still not closed when the method exits is aborted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client.Helpers;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client.Configuration.Data;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client
{
    /// <summary>
    /// The SubscriptionsSynchroniserClient-Class.
    /// </summary>
    public class SubscriptionsSynchroniserClient : ClientProxyBase35<ISubscriptionsSynchroniserClientSettings, ISubscriptionsSynchronise>,
        ISubscriptionsSynchronise
    {
        /// <summary>
        /// The name and namespace together identify the address header that carries the store front
        /// host on every call.
        /// </summary>
        private const string HostNameKey = "DeliveryServicesHostname";
        private const string HeaderNamespace = "http://Obrotro/DeliveryServices/SubscriptionsSynchroniser/";
        /// <summary>
        /// Static, so all instances share it; it stays null until StoreFrontHost is first read.
        /// </summary>
        private static string storeFrontHost;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsSynchroniserClient" /> class.
        /// </summary>
        /// <param name="clientSettings">The client settings.</param>
        public SubscriptionsSynchroniserClient(ISubscriptionsSynchroniserClientSettings clientSettings)
            : base(clientSettings)
        {
            // The base constructor has already received clientSettings by the time this check
            // runs.
            if (clientSettings == null)
            {
                throw new ArgumentNullException("clientSettings");
            }
        }
        
        /// <summary>
        /// Gets the store front host.
        /// </summary>
        private static string StoreFrontHost
        {
            // If GetStoreFrontHost throws, the field stays null, so the next read tries the lookup
            // again rather than caching the failure.
            get { return storeFrontHost ?? (storeFrontHost = GetStoreFrontHost()); }
        }

        /// <summary>
        /// Creates the client.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <returns></returns>
        protected override ClientBase<ISubscriptionsSynchronise> CreateClient(Obrotro.DeliveryServices.Wcf.Configuration.Interfaces.IClientEndpoint endpoint)
        {
            // Reading StoreFrontHost here can throw, so a failed registry lookup also makes proxy
            // creation fail.
            var addressHeader = AddressHeader.CreateAddressHeader(
                    SubscriptionsSynchroniserClient.HostNameKey,
                    SubscriptionsSynchroniserClient.HeaderNamespace,
                    SubscriptionsSynchroniserClient.StoreFrontHost);

            // If the endpoint's binding is a NetTcpBinding, the proxy constructor raises its
            // MaxReceivedMessageSize to 1 GB.
            return new SubscriptionsSynchroniserClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri, addressHeader));
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Gets the subscription ids of subscriptions that have been updated after <param name="updatedSince"/>.
        /// </summary>
        /// <param name="updatedSince">utc date-time</param>
        /// <param name="storeName">Store Name</param>
        /// <returns>list of subscription ids</returns>
        public Stream GetChangedSubscriptionKeys(DateTime updatedSince, string storeName)
        {
            // Declared outside the try so that finally can tell whether a proxy was ever obtained.
            SubscriptionsSynchroniserClientProxy clientProxy = null;

            try
            {
                clientProxy = (SubscriptionsSynchroniserClientProxy)GetClientProxy(ClientSettings.Endpoint);
                var result = clientProxy.GetChangedSubscriptionKeys(updatedSince, storeName);
                // Close is reached only on success; it sets State to Closed, so finally skips
                // Abort on this path.
                clientProxy.Close();
                return result;
            }
            catch (FaultException ex)
            {
                // Only FaultException is translated here. Communication and timeout exceptions
                // pass up unchanged, though finally still aborts the proxy.
                SynchroniserClientTracer.Tracer.WriteError(
                    "SubscriptionsSynchronise Client: The following WCF fault occurred during GetChangedSubscriptionKeys: {0}", ex);
                throw new SubscriptionsSynchroniserDataSourceException(
                    "SubscriptionsSynchronise Client: error performing GetChangedSubscriptionKeys", ex);
            }
            finally
            {
                // Runs on every exit. A proxy that threw before Close, or failed inside Close, is
                // aborted so its channel is released without another exchange with the service.
                if (clientProxy != null && clientProxy.State != CommunicationState.Closed)
                {
                    clientProxy.Abort();
                } 
            }
        }

        /// <summary>
        /// Gets the subscriptions.
        /// </summary>
        /// <param name="subscriptionKeys">The subscription keys.</param>
        /// <param name="storeName">Store Name</param>
        /// <returns>Subscription Infomation for the specified subscription keys</returns>
        public IList<SubscriptionInfoWithUserName> GetSubscriptions(IList<string> subscriptionKeys, string storeName)
        {
            SubscriptionsSynchroniserClientProxy clientProxy = null;
            try
            {
                clientProxy = (SubscriptionsSynchroniserClientProxy)GetClientProxy(ClientSettings.Endpoint);
                // The result is copied into a new List, so callers always get a List. If the
                // channel returns null, the List constructor throws ArgumentNullException, which
                // this method does not catch.
                var result = new List<SubscriptionInfoWithUserName>(clientProxy.GetSubscriptions(subscriptionKeys, storeName));
                clientProxy.Close();
                return result;
            }
            catch (FaultException ex)
            {
                SynchroniserClientTracer.Tracer.WriteError("SubscriptionsSynchronise Client: The following WCF fault occurred during GetSubscriptions: {0}", ex);
                throw new SubscriptionsSynchroniserDataSourceException("SubscriptionsSynchronise Client: error performing GetSubscriptions", ex);
            }
            finally
            {
                if (clientProxy != null && clientProxy.State != CommunicationState.Closed)
                {
                    clientProxy.Abort();
                }
            }
        }

        /// <summary>
        /// Notifies the subscriptions synchronisation start.
        /// </summary>
        public void NotifySynchronisationStart()
        {
            SubscriptionsSynchroniserClientProxy clientProxy = null;
            try
            {
                clientProxy = (SubscriptionsSynchroniserClientProxy)GetClientProxy(ClientSettings.Endpoint);
                clientProxy.NotifySynchronisationStart();
                clientProxy.Close();
                return;
            }
            catch (FaultException ex)
            {
                SynchroniserClientTracer.Tracer.WriteError("SubscriptionsSynchronise Client: The following WCF fault occurred during NotifySynchronisationStarted: {0}", ex);
                // Wraps the fault in SubscriptionsSynchroniserException, not the data-source
                // exception used by the two query methods.
                throw new SubscriptionsSynchroniserException("SubscriptionsSynchronise Client: error performing NotifySynchronisationStarted", ex);
            }
            finally
            {
                if (clientProxy != null && clientProxy.State != CommunicationState.Closed)
                {
                    clientProxy.Abort();
                }
            }
        }

        /// <summary>
        /// Gets the store front host.
        /// </summary>
        /// <returns>Host</returns>
        private static string GetStoreFrontHost()
        {
            // The host comes from the framework's HostBaseUrl property, not from the client
            // settings.
            var controller = Obrotro.DeliveryServices.Framework.Install.DSRegistry.GetRegistry().FrameworkController;
            var baseUrl = controller.GetFrameworkProperty("HostBaseUrl");

            // A null or empty value fails here. Because the cache stays null afterwards, each
            // later proxy creation repeats this lookup.
            if (string.IsNullOrEmpty(baseUrl))
            {
                throw new Exception("Unable to obtain StoreFront base Url");
            }

            // Only absolute, well-formed URLs are accepted; a relative value such as a bare path
            // is rejected.
            if (!Uri.IsWellFormedUriString(baseUrl, UriKind.Absolute))
            {
                throw new Exception("Invalid StoreFront base Url");
            }

            // Only the host name is kept. For a base URL with a port of 8443 and a path, the
            // scheme, port and path are all dropped.
            return new Uri(baseUrl).Host;
        }
    }
}

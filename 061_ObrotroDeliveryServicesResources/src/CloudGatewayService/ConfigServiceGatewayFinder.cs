/*
 * Looks up a customer's NetScaler gateway by calling the store configuration service client, which
 * is resolved from the service locator when the finder is constructed. FindGateway builds a
 * gateway identifier from the request context's feed id, zone and server host, then waits
 * synchronously for the asynchronous lookup. The result supplies the returned gateway address and
 * the resource location and NetScaler type out values. Failures are traced, reported through
 * ResourcesLogger with the client's base URI, and rethrown to the caller.
 */
using System;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Gateway;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.GatewayIdentification;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ServiceLocator;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.CoreUtilities;
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.CloudGatewayService
{
    /// <summary>
    /// Call to Config Service and return results
    /// </summary>
    public class ConfigServiceGatewayFinder : IGatewayFinder
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        private readonly string customerId;
        private readonly IStoreConfigurationServiceClient configServiceClient;

        public ConfigServiceGatewayFinder(string customerId)
        {
            this.customerId = customerId;
            // The client is resolved once per finder instance by its registered name, so each
            // FindGateway call reuses this same client.
            configServiceClient = ServiceLocation.GetInstance<IStoreConfigurationServiceClient>("storeConfigServiceClient");
            Tracer.WriteInformation("[NGCS] For customer '{0}', GetGateway will use SFConfig", customerId);
        }

        public string FindGateway(GatewayServiceContext context, bool restrictPopsFeatureEnabled, out string resourceLocationId, out string netScalerType)
        {
            var zoneId = context.ZoneId;
            // Only the host part is sent; any port is discarded, and an address that cannot be
            // parsed becomes a null ServerAddress.
            var serverAddress = ExtractHost(context.ServerAddress);
            var feedGuid = context.FeedGuid;

            Tracer.WriteVerbose("[NGCS] Find SFConfig gateway for customer: '{0}' feed guid: '{1}' server address '{2}' zone id: '{3}'", customerId, feedGuid, serverAddress, zoneId);

            var gatewayIdentifier = new CcGatewayIdentifier
            {
                FeedId = feedGuid,
                ResourceLocationIds = new System.Collections.Generic.List<string> { zoneId },
                ServerAddress = serverAddress
            };

            CcNetScalerGateway ncsGatewayInfo;
            try
            {
                // The argument is serialized to JSON only when verbose tracing is on, so normal
                // requests skip that cost.
                if (Tracer.TraceVerbose)
                {
                    Tracer.WriteVerbose("[NGCS] GetNetScalerGatewayConfigurationByCustomer arg: {0}", JsonConvert.SerializeObject(gatewayIdentifier));
                }

                // Task.Run runs the async call on the thread pool and the caller blocks until it
                // completes. GetAwaiter().GetResult() surfaces the original exception rather than
                // an AggregateException, so the catch below sees the real error.
                ncsGatewayInfo = Task.Run(() => configServiceClient.GetNetScalerGatewayConfigurationByCustomerAsync(customerId, gatewayIdentifier)).ConfigureAwait(false).GetAwaiter().GetResult();

                if (Tracer.TraceVerbose)
                {
                    Tracer.WriteVerbose("[NGCS] GetNetScalerGatewayConfigurationByCustomer result: {0}", JsonConvert.SerializeObject(ncsGatewayInfo));
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteError("[NGCS] Exception calling SFConfig for customer:{0}, zone:{1}, feedGuid:{2}, serverAddress:{3}\r\n{4}", customerId, zoneId, feedGuid, serverAddress, ex);
                var serviceEndpoint = configServiceClient.BaseUri;
                // The client's BaseUri is passed to the logger so the error record shows which
                // service endpoint failed.
                ResourcesLogger.LogGetGatewayError(serviceEndpoint, customerId, zoneId, ex);
                // Rethrowing with a bare throw keeps the original stack trace.
                throw;
            }

            Tracer.WriteVerbose("[NGCS] SFConfig returned gateway address: {0}", ncsGatewayInfo?.NetScalerAddress);
            // If the service returns null, the address and both out values all come back null
            // rather than throwing.
            resourceLocationId = ncsGatewayInfo?.ResourceLocationId;
            netScalerType = ncsGatewayInfo?.NetScalerType;
            return ncsGatewayInfo?.NetScalerAddress;
        }

        /// <summary>
        /// Returns the host that HostnameUtilities.TryParseHostAndPort extracts and drops the port,
        /// or null when parsing fails.
        /// </summary>
        private static string ExtractHost(string serverAddress)
        {
            int? port;
            string host;
            if (!HostnameUtilities.TryParseHostAndPort(serverAddress, out host, out port))
            {
                return null;
            }

            return host;
        }
    }
}

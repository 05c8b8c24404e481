namespace Obrotro.DeliveryServices.ResourcesCommon.Web.CloudGatewayService
{
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.GatewayIdentification;
    using Obrotro.DeliveryServices.ResourcesCommon.Models;
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;

    /// <summary>
    /// Client for the cloud zone router service.
    /// </summary>
    public class CloudGatewayControlPlaneClient
    {
        private static readonly Tracer Tracer = Obrotro.DeliveryServices.GatewayIdentification.TraceHelper.Tracer;

        private readonly HttpClient client;

        private readonly Uri serviceUrl;

        /// <summary>
        /// Each client owns its own HttpClient with the given timeout. A request that takes longer
        /// surfaces as an exception from GetString.
        /// </summary>
        public CloudGatewayControlPlaneClient(Uri serviceUrl, TimeSpan timeout)
        {
            this.serviceUrl = serviceUrl;
            this.client = new HttpClient
            {
                Timeout = timeout,
            };
        }

        public string GetGatewayAddress(string customerId, string zoneId, string user)
        {
            Tracer.WriteVerbose("[NGCS] Calling GetGateway service for zoneId: '{0}'", zoneId);

            // A null zone or customer is still sent, as an empty value. User is only appended when
            // non-empty.
            var path = $"?CWCResourceLocation={(zoneId != null ? Uri.EscapeDataString(zoneId) : string.Empty)}" +
                       $"&CWCCustomer={(customerId != null ? Uri.EscapeDataString(customerId) : string.Empty)}";

            if (!string.IsNullOrEmpty(user))
            {
                path += $"&User={Uri.EscapeDataString(user)}";
            }

            // The query-only relative URI is resolved against serviceUrl, so the base path is kept
            // and its existing query is replaced.
            var requestUri = new Uri(this.serviceUrl, path);

            try
            {
                var responseString = GetString(requestUri);
                Tracer.WriteVerbose("[NGCS] GetGateway service for zoneId:'{0}' returned gateway address:{1}", zoneId, responseString);
                return responseString;
            }
            catch (Exception ex)
            {
                Tracer.WriteError("[NGCS] ResponseException calling GetGateway service at {0} for customer:{1}, zone:{2}\r\n{3}", requestUri, customerId, zoneId, ex);

                ResourcesLogger.LogGetGatewayServiceError(
                    url: requestUri.ToString(),
                    customerId: customerId,
                    zoneId: zoneId,
                    exception: ex);

                // The error is logged and then rethrown, so callers still see the failure.
                throw;
            }
        }

        /// <summary>
        /// Communictes the combination of customerId, zoneId, user , product, restrictedPoP to the 
        /// NGCS GetGateway service and obtains the cloud gateway.
        /// </summary>
        /// <param name="customerId">The customerId extracted from the StoreFront request.</param>
        /// <param name="zoneId">The zoneId extracted from the StoreFront callback request.</param>
        /// <param name="user">Unique identifier(s) for the specific user require for session reliability management</param>
        /// <param name="product">Optional argument defines the product the zone will govern and is always sent if available.</param>
        /// <param name="restrictPoPs">Pipe delimited list of PoP names to restruct the cloud gateway selection.</param>
        /// <returns>The cloud gateway address obtained from the NGCS GetGateway service in the specified format:host:port</returns>
        public string GetGatewayAddress(string customerId, string zoneId, string user, string product, string restrictPoPs)
        {
            Tracer.WriteVerbose("[NGCS] Calling GetGateway service for zoneId: '{0}' product: '{1}' restrictPoPs '{2}'", zoneId, product, restrictPoPs);

            var path = $"?CWCResourceLocation={(zoneId != null ? Uri.EscapeDataString(zoneId) : string.Empty)}" +
                       $"&CWCCustomer={(customerId != null ? Uri.EscapeDataString(customerId) : string.Empty)}";

            if (!string.IsNullOrEmpty(user))
            {
                path += $"&User={Uri.EscapeDataString(user)}";
            }

            if (!string.IsNullOrEmpty(product))
            {
                path += $"&product={Uri.EscapeDataString(product)}";
            }
    
            // only add restrictPOPs if set to non-null/empty
            if (!string.IsNullOrEmpty(restrictPoPs))
            {
                path += $"&restrictPOPs={Uri.EscapeDataString(restrictPoPs)}";
            }

            var requestUri = new Uri(this.serviceUrl, path);

            try
            {
                var responseString = GetString(requestUri);
                Tracer.WriteVerbose("[NGCS] GetGateway service for zoneId:'{0}' product: '{1}' restrictPoPs '{2}' returned gateway address:{3}", zoneId, product, restrictPoPs, responseString);
                return responseString;
            }
            catch (Exception ex)
            {
                Tracer.WriteError("[NGCS] ResponseException calling GetGateway service at {0} for customer:{1}, zone:{2}, product:{3}, restrictPOPs:{4}\r\n{5}", requestUri, customerId, zoneId, product, restrictPoPs, ex);

                ResourcesLogger.LogGetGatewayServiceError(
                    url: requestUri.ToString(),
                    customerId: customerId,
                    zoneId: zoneId,
                    product: product,
                    restrictPops: restrictPoPs,
                    exception: ex);

                throw;
            }
        }

        private string GetString(Uri requestUri)
        {
            // Blocks on a pool thread for the same deadlock reason as the feature lookup. A
            // non-success HTTP status throws HttpRequestException.
            return Task.Run(() => this.client.GetStringAsync(requestUri)).ConfigureAwait(false).GetAwaiter().GetResult();
        }
    }
}

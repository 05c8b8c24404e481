/*
 * Creates SingleTenantCloudStaClient instances from explicit settings: STA service URL, customer
 * id, service name, signing key, optional instance id and lifetime. The constructor builds one
 * TicketingClient and one single-URL STAGroup, and every client from Create shares them along with
 * the lifetime. Each Create call adds only the per-launch zone, user and, in one overload, product
 * and restricted PoPs.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Web.CloudGatewayService
{
    using System;
    using Obrotro.CloudServices.ServiceRuntime.ApiClient;
    using Obrotro.CloudServices.Ticketing.Api;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.GatewayIdentification;
    using com.obrotro.wing.config;
    using com.obrotro.wing.core;

    public class SingleTenantCloudStaClientFactory : ICloudStaClientFactory
    {
        private readonly STAGroup staGroup;
        private readonly ITicketingClient client;
        private readonly TimeSpan? ticketLifetime;
        private readonly string customerId;

        public string StaUrl { get; }

        public SingleTenantCloudStaClientFactory(
            string staServiceUrl,
            string customerId,
            string serviceName,
            string privateKey,
            string instanceId = null,
            TimeSpan? ticketLifetime = null)
        {
            // Exposed as StaUrl; CloudGatewayServiceAdaptor matches existing clients against this
            // same URL.
            this.StaUrl = staServiceUrl;
            this.customerId = customerId;
            this.ticketLifetime = ticketLifetime;

            // Single URL, no load balancing, five-minute bypass duration; shared by every client
            // this factory creates.
            this.staGroup = new STAGroup
            {
                UseLoadBalancing = false,
                BypassDuration = TimeSpan.FromMinutes(5),
            };

            this.staGroup.StaURLs.Add(new STAElement(staServiceUrl));

            // The service name and signing key authenticate the ticketing client.
            var parameters = new ServiceKeyParameters
            {
                ServiceName = serviceName,
                SigningKey = privateKey
            };

            // An instance id is set only when non-empty, so null and empty both leave it unset.
            if (!string.IsNullOrEmpty(instanceId))
            {
                parameters.InstanceId = instanceId;
            }

            // Built once per factory; every client created here sends through this one instance.
            this.client = new TicketingClient(staServiceUrl, parameters: parameters);
        }

        public IStaClient Create(string zone, string user)
        {
            return new SingleTenantCloudStaClient(this.staGroup, this.client, this.customerId, zone, user, ticketLifetime: this.ticketLifetime);
        }

        public IStaClient Create(string zone, string user, string product, string restrictPoPs)
        {
            return new SingleTenantCloudStaClient(this.staGroup, this.client, this.customerId, zone, user, product, restrictPoPs, ticketLifetime: this.ticketLifetime);
        }
    }
}

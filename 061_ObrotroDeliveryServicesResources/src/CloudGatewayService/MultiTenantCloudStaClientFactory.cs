/*
 * Creates MultiTenantCloudStaClient instances that share one ticketing client, one single-URL
 * STAGroup, one lifetime and one customer id taken from the cloud customer. The constructor
 * resolves the ticketing client registered as cloudTicketingClient from the service locator and
 * derives the STA URL from the cloud customer. Each Create call adds only the per-launch zone,
 * user and, in one overload, product and restricted PoPs.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Web.CloudGatewayService
{
    using System;
    using Obrotro.CloudServices.Ticketing.Api;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.GatewayIdentification;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.StoreFrontConfiguration;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using com.obrotro.wing.config;
    using com.obrotro.wing.core;

    public class MultiTenantCloudStaClientFactory : ICloudStaClientFactory
    {
        private readonly STAGroup staGroup;
        private readonly ITicketingClient client;
        private readonly TimeSpan? ticketLifetime;
        private readonly string customerId;

        public string StaUrl { get; }

        public MultiTenantCloudStaClientFactory(ICloudCustomer cloudCustomer, TimeSpan? ticketLifetime = null)
        {
            var ticketingClient = ServiceLocation.GetInstance<ITicketingClient>("cloudTicketingClient");

            // Exposed as StaUrl; CloudGatewayServiceAdaptor compares existing STA clients' URLs
            // against it.
            this.StaUrl = CloudCustomerUtilities.CreateServiceLocationUrl(cloudCustomer, "ticketing");
            this.customerId = cloudCustomer.ObrotroCloudCustomerId;
            this.ticketLifetime = ticketLifetime;

            // No load balancing over a group with a five-minute bypass duration; every client from
            // this factory shares this one group instance.
            this.staGroup = new STAGroup
            {
                UseLoadBalancing = false,
                BypassDuration = TimeSpan.FromMinutes(5),
            };

            // Exactly one URL, which is what UsesCwcSta requires for a match.
            this.staGroup.StaURLs.Add(new STAElement(this.StaUrl));
            this.client = ticketingClient;
        }

        public IStaClient Create(string zone, string user)
        {
            return new MultiTenantCloudStaClient(this.staGroup, this.client, this.customerId, zone, user, ticketLifetime: this.ticketLifetime);
        }

        public IStaClient Create(string zone, string user, string product, string restrictPoPs)
        {
            return new MultiTenantCloudStaClient(this.staGroup, this.client, this.customerId, zone, user, product, restrictPoPs, ticketLifetime: this.ticketLifetime);
        }
    }
}

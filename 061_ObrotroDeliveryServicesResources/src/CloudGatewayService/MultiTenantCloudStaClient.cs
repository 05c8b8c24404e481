/*
 * Sends STA ticket requests through the ticketing client with the customer id attached to each
 * call. Both constructors pass everything to CloudStaClient, and GetTicketInternal blocks until
 * the asynchronous add-ticket call completes.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Web.CloudGatewayService
{
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Obrotro.CloudServices.Ticketing.Api;
    using com.obrotro.wing.config;

    public sealed class MultiTenantCloudStaClient : CloudStaClient
    {
        public MultiTenantCloudStaClient(
            STAGroup staGroup,
            ITicketingClient client,
            string customerId,
            string zoneId,
            string user,
            TimeSpan? ticketLifetime = null)
            : base(staGroup, client, customerId, zoneId, user, ticketLifetime)
        {
        }

        public MultiTenantCloudStaClient(
            STAGroup staGroup,
            ITicketingClient client,
            string customerId,
            string zoneId,
            string user,
            string product,
            string restrictPoPs,
            TimeSpan? ticketLifetime = null)
            : base(staGroup, client, customerId, zoneId, user, product, restrictPoPs, ticketLifetime)
        {
        }

        /// <summary>
        /// Task.Run starts the async call on a thread-pool thread before blocking, so the wait does
        /// not depend on the caller's synchronization context; GetResult rethrows the original
        /// exception, not an AggregateException.
        /// </summary>
        protected override AddTicketResultModel GetTicketInternal(AddTicketModel addTicketModel)
        {
            AddTicketResultModel result = Task.Run(() =>
                this.client.AddTicketAsync(this.customerId, addTicketModel)).ConfigureAwait(false).GetAwaiter().GetResult();

            return result;
        }
    }
}

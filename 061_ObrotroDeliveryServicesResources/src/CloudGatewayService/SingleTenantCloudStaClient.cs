/*
 * Sends STA ticket requests through a ticketing client that was built with its own service key, so
 * no customer id is passed with each call. Both constructors pass everything to CloudStaClient,
 * and GetTicketInternal blocks until the asynchronous call completes.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Web.CloudGatewayService
{
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Obrotro.CloudServices.Ticketing.Api;
    using com.obrotro.wing.config;

    public sealed class SingleTenantCloudStaClient : CloudStaClient
    {
        public SingleTenantCloudStaClient(
            STAGroup staGroup,
            ITicketingClient client,
            string customerId,
            string zoneId,
            string user,
            TimeSpan? ticketLifetime = null)
            : base(staGroup, client, customerId, zoneId, user, ticketLifetime)
        {
        }

        public SingleTenantCloudStaClient(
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
        /// Task.Run moves the async call to a thread-pool thread before blocking, so the wait does
        /// not depend on the caller's synchronization context; GetResult rethrows the original
        /// exception.
        /// </summary>
        protected override AddTicketResultModel GetTicketInternal(AddTicketModel addTicketModel)
        {
            AddTicketResultModel result = Task.Run(() =>
                this.client.AddTicketAsync(addTicketModel)).ConfigureAwait(false).GetAwaiter().GetResult();

            return result;
        }
    }
}

using Obrotro.CloudServices.Identity.Api;
using Obrotro.CloudServices.Ticketing.Api;

namespace Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator.IdentityService
{
    /// <summary>
    /// Interface which encapsulates mapping from cloud identity service to identity types used
    /// by the existing provisioning service in the store.
    /// </summary>
    public interface IIdentityService
    {
       /// <summary>
       /// Client used to query forests and domains; Domains is built from the same client.
       /// </summary>
       IIdentityClient Client { get; }
       ITicketingClient TicketingClient { get; }
       DomainContexts Domains { get; }
       string AdminUser { get; }
       string Ticket { get; }
    }
}

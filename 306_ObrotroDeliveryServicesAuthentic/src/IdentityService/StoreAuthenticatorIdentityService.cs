/*
 * Defines the exception type for identity-service errors and a service object that bundles the
 * identity client, the ticketing client and a domain lookup list. Create checks that both clients
 * are non-null, sets AdminUser and Ticket to empty strings, and builds DomainContexts with a
 * five-minute rebuild throttle.
 */
using System;
using Obrotro.CloudServices.Identity.Api;
using Obrotro.CloudServices.Ticketing.Api;
using Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator.Diagnostics;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator.IdentityService
{
    [Serializable]
    public class IdentityServiceException : Exception
    {
        public IdentityServiceException(string message) : base(message)
        {}
        public IdentityServiceException(string message, System.Exception inner) : base(message, inner)
        {} 
    }

    public class StoreAuthenticatorIdentityService : IIdentityService
    {
        /// <summary>
        /// Client, TicketingClient and Domains can only be set inside this class, here through
        /// Create. AdminUser and Ticket are publicly settable.
        /// </summary>
        public IIdentityClient Client { get; private set; }
        public ITicketingClient TicketingClient { get; private set; }
        public DomainContexts Domains { get; private set; }
        public string AdminUser { get; set; }
        public string Ticket { get; set; }

        public static StoreAuthenticatorIdentityService Create(IIdentityClient identityClient,
            ITicketingClient ticketingClient)
        {
            if (identityClient == null)
                throw new ArgumentNullException("identityClient");

            if (ticketingClient == null)
                throw new ArgumentNullException("ticketingClient");

            StoreAuthenticatorTracer.Tracer.WriteVerbose("[CloudStoreAuthenticator.IdentityService] Create");
                
            // Constructing DomainContexts fetches forests and domains synchronously, so Create
            // blocks until that first build finishes. A failed build is traced rather than thrown.
            return new StoreAuthenticatorIdentityService
            {
                Client = identityClient,
                TicketingClient = ticketingClient,
                AdminUser = string.Empty,
                Ticket = string.Empty,
                Domains = new DomainContexts(identityClient, 5.Minutes())
            };
        }
    }
}

/*
 * Contract for an identity service that exposes its identity and ticketing clients, settings,
 * domain contexts, an admin user and a ticket. It also offers user attribute lookup by security
 * identifier and account verification by UPN or SID, each returning an AuthenticationResult.
 */
using System.Collections.Generic;
using Obrotro.CloudServices.Identity.Api;
using Obrotro.CloudServices.Ticketing.Api;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Security.Authentication;
using Newtonsoft.Json;


namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService
{
    public interface IIdentityService
    {
        IdentityClient Client { get; }

        TicketingClient TicketingClient { get; }

        IdentityServiceSettings Settings { get; }

        DomainContexts Domains { get; }

        string AdminUser { get; }

        string Ticket { get; }

        Dictionary<string, string> GetUserAttributes(string securityIdentifier, bool includeMobile);

        AuthenticationResult VerifyAccountByUpn(string upn);

        AuthenticationResult VerifyAccountBySid(string sid);
    }
}

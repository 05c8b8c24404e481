/*
 * Turns identity service settings and trust credentials into API clients. Both factory methods
 * require trust settings and pass on the service credentials converted by ToServiceKeyParameters.
 * CreateClient returns null when no identity location is configured, so callers must handle a
 * missing client.
 */
using Obrotro.CloudServices.Identity.Api;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.CloudServices.Ticketing.Api;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService
{
    public static class IdentityServiceSettingsExtensions
    {
        public static IdentityClient CreateClient(this IdentityServiceSettings identitySettings, TrustSettings trustSettings)
        {
            if (trustSettings == null) throw new System.ArgumentNullException("trustSettings");

            // A null, empty or whitespace location yields null instead of a client. A null
            // identitySettings throws a NullReferenceException here, because an extension method
            // can be called on a null target.
            if (!string.IsNullOrWhiteSpace(identitySettings.Location))
            {
                return new IdentityClient(identitySettings.Location, trustSettings.ServiceCredentials.ToServiceKeyParameters(), null, true);
            }

            return null;
        }

        /// <summary>
        /// Unlike CreateClient, this passes the ticketing location on without a blank check.
        /// </summary>
        public static TicketingClient CreateTicketingClient(this IdentityServiceSettings identitySettings, TrustSettings trustSettings)
        {
            if (trustSettings == null) throw new System.ArgumentNullException("trustSettings");

            // ReSharper disable once IntroduceOptionalParameters.Global
            return new TicketingClient(identitySettings.TicketingServiceLocation, trustSettings.ServiceCredentials.ToServiceKeyParameters(), null, true);
        }

        public static ServiceKeyParameters ToServiceKeyParameters(this ServiceCredentials serviceCredentials)
        {
            // Copies the instance id, service name and signing key into the parameter object the
            // clients take.
            return new ServiceKeyParameters
            {
                InstanceId = serviceCredentials.InstanceId,
                ServiceName = serviceCredentials.ServiceName,
                SigningKey = serviceCredentials.SigningKey
            };
        }
    }
}

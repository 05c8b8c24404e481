/*
 * Carries the client endpoint for delegated explicit authentication, as filled in from the
 * configuration section.
 */
using Obrotro.DeliveryServices.Wcf;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Delegated.Configuration
{
    public class DelegatedExplicitAuthenticationClientSettings
    {
        public IClientEndpoint Endpoint { get; set; }
    }
}

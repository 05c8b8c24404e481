using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Kerberos.Delegated.Configuration
{
    /// <summary>
    /// Holds the endpoint the delegated sign-on client connects to.
    /// </summary>
    public class DelegatedKerberosAuthenticationClientSettings
    {
         public IClientEndpoint Endpoint { get; set; }
    }
}

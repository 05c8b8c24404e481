using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration
{
    /// <summary>
    /// Represents the credential wallet client settings.
    /// </summary>
    public class CredentialWalletClientProxySettings
    {
        /// <summary>
        /// Gets or sets the endpoint.
        /// </summary>
        public IClientEndpoint Endpoint { get; set; }
    }
}

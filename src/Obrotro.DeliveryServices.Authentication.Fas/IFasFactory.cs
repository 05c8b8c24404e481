// The suite's own FAS client helpers: chooses the Federated Authentication Server a caller talks to.
using Obrotro.Authentication.UserCredentialServices;

namespace Obrotro.DeliveryServices.Authentication.Fas
{
    public interface IFasFactory
    {
        /// <summary>
        /// Picks an available server for the user.
        /// </summary>
        FederatedAuthenticationServer Pick(string upn);

        /// <summary>
        /// The configured server with the given address, or null.
        /// </summary>
        FederatedAuthenticationServer Get(string address);
    }
}

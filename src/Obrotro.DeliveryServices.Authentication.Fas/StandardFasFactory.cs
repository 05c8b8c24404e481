// The suite's own FAS client helpers: the factory over the servers configured for this machine.
using Obrotro.Authentication.UserCredentialServices;

namespace Obrotro.DeliveryServices.Authentication.Fas
{
    public class StandardFasFactory : IFasFactory
    {
        public virtual FederatedAuthenticationServer Pick(string upn)
        {
            return FederatedAuthenticationServer.Pick(upn);
        }

        public virtual FederatedAuthenticationServer Get(string address)
        {
            return FederatedAuthenticationServer.Get(address);
        }
    }
}

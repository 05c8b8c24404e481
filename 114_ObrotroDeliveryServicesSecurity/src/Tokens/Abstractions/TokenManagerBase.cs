/*
 * Wraps the token services collection that TokenManagerFactoryBase builds from configuration and
 * exposes it through Services. The constructor stores whatever it is given, including null.
 */
using System.Security.Principal;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Properties;
using Obrotro.DeliveryServices.Security.Diagnostics;

namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    public class TokenManagerBase : ITokenManager
    {
        public TokenManagerBase(ITokenServices services)
        {            
            Services = services;
        }

        public ITokenServices Services 
        {
            get; protected set;        }
    }
}

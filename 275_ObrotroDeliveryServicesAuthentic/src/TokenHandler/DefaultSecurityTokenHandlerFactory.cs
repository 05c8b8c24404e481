/*
 * Builds the token handler collection from the framework's defaults, configured by the SAML
 * settings, with the project's own SAML2 handler put in its place.
 */
using System.IdentityModel.Configuration;
using System.IdentityModel.Tokens;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration;

namespace Obrotro.DeliveryServices.Authentication.Saml20.TokenHandler
{
    public class DefaultSecurityTokenHandlerFactory : ISecurityTokenHandlerFactory
    {
        public SecurityTokenHandlerCollection CreateSecurityTokenHandlers(SamlSettings samlSettings)
        {
            var handlerCollection = SecurityTokenHandlerCollection.CreateDefaultSecurityTokenHandlerCollection(samlSettings.GetSecurityTokenHandlerConfiguration());
            // AddOrReplace replaces any default handler for the same token type instead of adding
            // a second one.
            handlerCollection.AddOrReplace(new ObrotroSaml2SecurityTokenHandler());

            return handlerCollection;
        }
    }
}

namespace Obrotro.DeliveryServices.Authentication.Saml20.TokenHandler
{
    using System.IdentityModel.Tokens;

    using Obrotro.DeliveryServices.Authentication.Saml20.Configuration;

    /// <summary>
    /// Defines an interface for a factory for generating SecurityTokenHandlerCollections.
    /// </summary>
    public interface ISecurityTokenHandlerFactory
    {
        /// <summary>
        /// Creates security token handlers.
        /// </summary>
        /// <param name="samlSettings">
        /// The Saml settings.
        /// </param>
        /// <returns>
        /// The <see cref="SecurityTokenHandlerCollection"/>.
        /// </returns>
        SecurityTokenHandlerCollection CreateSecurityTokenHandlers(SamlSettings samlSettings);
    }
}

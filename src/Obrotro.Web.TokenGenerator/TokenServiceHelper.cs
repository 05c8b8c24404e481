// The suite's own token service look-up for the web front end (Obrotro.Web.TokenGenerator, which no part holds):
// the token manager's services found by their configured display name.
namespace Obrotro.Web.TokenGenerator
{
    using System.Linq;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServices.ServiceLocator;

    public static class TokenServiceHelper
    {
        /// <summary>
        /// The token service whose display name is the one given, or null when none is configured.
        /// </summary>
        public static ITokenService GetTokenServiceByDisplayName(string displayName)
        {
            ITokenManager tokenManager = ServiceLocation.GetInstance<ITokenManager>();
            return tokenManager.Services.Values.FirstOrDefault(service => service.DisplayName == displayName);
        }

        /// <summary>
        /// The id of the token service with the display name given, or null when none is configured.
        /// </summary>
        public static string GetTokenServiceId(string displayName)
        {
            ITokenService service = GetTokenServiceByDisplayName(displayName);
            return service == null ? null : service.Id;
        }
    }
}

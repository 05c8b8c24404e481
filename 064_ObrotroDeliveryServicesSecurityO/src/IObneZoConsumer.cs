using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Security.ObneZo
{
    /// <summary>
    /// Provides an interface for accessing the authentication credentials related properties of the controller.
    /// </summary>
    public interface IObneZoConsumer
    {
        /// <summary>
        /// Gets a Token Manager object which can be used to store, retrieve, typecast tokens, etc.
        /// </summary>
        ITokenManager TokenManager { get; }

        /// <summary>
        /// Gets or sets the <see cref="IClaimsPrincipal"/>
        /// </summary>
        /// <value>
        /// The claims principal.
        /// </value>
        IClaimsPrincipal ClaimsPrincipal { get; set; }

        /// <summary>
        /// Gets or sets the token service capable of exchanging tokens for other (type) tokens.
        /// </summary>
        /// <value>
        /// The token service.
        /// </value>
        ITokenService TokenService { get; set; }

        /// <summary>
        /// Gets or sets the authentication token.
        /// </summary>
        /// <value>
        /// The authentication token.
        /// </value>
        IToken AuthenticationToken { get; set; }
    }
}

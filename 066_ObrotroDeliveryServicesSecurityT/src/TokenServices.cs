namespace Obrotro.DeliveryServices.Security.Tokens.Saml11
{
    using System;

    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Saml11.Helpers;

    /// <summary>
    /// The token services. 
    /// </summary>
    /// <remarks>
    /// This <c>class</c> implements the list of available token services
    /// </remarks>
    public class TokenServices : TokenServicesBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenServices"/> class.
        /// </summary>
        /// <param name="certificateManager">
        /// The certificate manager.
        /// </param>
        /// <param name="claimsPrincipalFactory">
        /// The claims principal factory.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the certificate manager or claims principal factory are null.
        /// </exception>
        public TokenServices(ICertificateManager certificateManager, IClaimsPrincipalFactory claimsPrincipalFactory)
            : base(certificateManager, claimsPrincipalFactory)
        {
        }

        #endregion
        #region Public Methods and Operators

        /// <summary>
        /// Returns the token service for the specified serialized token.
        /// </summary>
        /// <param name="serializedToken">
        /// The serialized token.
        /// </param>
        /// <returns>
        /// The <see cref="ITokenService"/>.
        /// </returns>
        public override ITokenService ServiceForToken(string serializedToken)
        {
            // An empty string is reported as ArgumentNullException, the same as null.
            if (string.IsNullOrEmpty(serializedToken))
            {
                throw new ArgumentNullException("serializedToken");
            }

            // The relying party id is read from the token's XML and is used as the key for
            // choosing the token service.
            var id = Assertion.GetRelyingPartyId(Assertion.XmlFromToken(serializedToken));

            if (string.IsNullOrEmpty(id))
            {
                Saml11Tracer.Tracer.WriteError("[ServiceForToken] The requested relying party was empty");
                throw new RelyingPartyNotFoundException();
            }

            // Nothing is known about the service at this point, so the message is formatted with
            // an empty token service id.
            if (this.ContainsKey(id) == false)
            {
                Saml11Tracer.Tracer.WriteError(
                    "[ServiceForToken] The requested relying party: {0} was not found", id);

                throw new RelyingPartyNotFoundException(Saml11Localiser.RelyingPartyNotFound(id, string.Empty));
            }

            return this[id];
        }

        #endregion
    }
}

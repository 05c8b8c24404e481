namespace Obrotro.DeliveryServices.Security.Tokens.Saml11.Helpers
{
    using Obrotro.DeliveryServices.Security.Tokens.Saml11.Properties;

    /// <summary>
    /// The reporting localiser.
    /// </summary>
    public static class Saml11Localiser
    {
        #region Public Methods and Operators

        /// <summary>
        /// Creates a localised message for a token service without a claims principal factory.
        /// </summary>
        /// <param name="tokenServiceId">
        /// The token service id.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string TokenServiceNoClaimsPrincipalFactory(string tokenServiceId)
        {
            // Each helper formats a resource string for the current UI culture. Resources.Culture
            // overrides that culture when it is set.
            return string.Format(Resources.TokenServiceNoClaimsPrincipalFactoryFormat, tokenServiceId);
        }

        /// <summary>
        /// Create a localised message for duplicate Id, format version.
        /// </summary>
        /// <param name="duplicateId">
        /// The duplicate Id.
        /// </param>
        /// <returns>
        /// The message.
        /// </returns>
        public static string DuplicateTokenServiceKey(string duplicateId)
        {
            // The duplicate key is inserted into the message as it was given.
            return string.Format(Resources.DuplicateTokenServiceKeyFormat, duplicateId);
        }

        /// <summary>
        /// Creates a localised message for an unknown relying party.
        /// </summary>
        /// <param name="requestedRelyingPartyId">
        /// The requested relying party id.
        /// </param>
        /// <param name="tokenServiceId">
        /// The token service id.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string RelyingPartyNotFound(string requestedRelyingPartyId, string tokenServiceId)
        {
            // Callers may pass an empty token service id when no service is yet known.
            return string.Format(Resources.RelyingPartyNotFoundFormat, requestedRelyingPartyId, tokenServiceId);
        }

        /// <summary>
        /// Create a localised message for an untrusted issuer, format version.
        /// </summary>
        /// <param name="issuerId">
        /// The issuer Id.
        /// </param>
        /// <param name="tokenServiceId">
        /// The token service Id.
        /// </param>
        /// <returns>
        /// The message.
        /// </returns>
        public static string TokenIssuerNotTrusted(string issuerId, string tokenServiceId)
        {
            // The argument order must match the placeholders: the issuer id fills {0} and the
            // token service id fills {1}.
            return string.Format(Resources.TokenIssuerNotTrustedFormat, issuerId, tokenServiceId);
        }

        /// <summary>
        /// Creates a localised message for an untrusted signature.
        /// </summary>
        /// <param name="issuerId">
        /// The issuer id.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string SignatureNotVerified(string issuerId)
        {
            // The issuer id fills the only placeholder.
            return string.Format(Resources.SignatureNotVerifiedFormat, issuerId);
        }

        /// <summary>
        /// Creates a localised message for a token not for the service
        /// </summary>
        /// <param name="targetId">
        /// The target id.
        /// </param>
        /// <param name="tokenServiceId">
        /// The token service.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string NotForService(string targetId, string tokenServiceId)
        {
            // The target id fills {0} and the token service id fills {1}.
            return string.Format(Resources.NotForServiceFormat, targetId, tokenServiceId);
        }

        /// <summary>
        /// Creates a localised message for a relying party without an encipher certificate.
        /// </summary>
        /// <param name="relyingPartyId">
        /// The relying party id.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string RelyingPartyNoEncipherCert(string relyingPartyId)
        {
            // The relying party id fills the only placeholder.
            return string.Format(Resources.RelyingPartyNoEncipherCertFormat, relyingPartyId);
        }

        #endregion
    }
}

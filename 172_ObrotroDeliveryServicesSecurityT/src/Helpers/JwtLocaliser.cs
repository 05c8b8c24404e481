/*
 * Builds message texts by filling format strings from the assembly's resources with the ids passed
 * in. Each method does exactly one string.Format over one resource.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Helpers
{
    using Obrotro.DeliveryServices.Security.Tokens.Jwt.Properties;

    public static class JwtLocaliser
    {
        public static string TokenServiceNoClaimsPrincipalFactory(string tokenServiceId)
        {
            return string.Format(Resources.TokenServiceNoClaimsPrincipalFactoryFormat, tokenServiceId);
        }

        public static string DuplicateTokenServiceKey(string duplicateId)
        {
            return string.Format(Resources.DuplicateTokenServiceKeyFormat, duplicateId);
        }
        /// <summary>
        /// Argument order is significant: the requested relying party id fills placeholder {0} and
        /// the token service id fills {1}.
        /// </summary>
        public static string RelyingPartyNotFound(string requestedRelyingPartyId, string tokenServiceId)
        {
            return string.Format(Resources.RelyingPartyNotFoundFormat, requestedRelyingPartyId, tokenServiceId);
        }

        /// <summary>
        /// The issuer id goes into {0} and the token service id into {1}.
        /// </summary>
        public static string TokenIssuerNotTrusted(string issuerId, string tokenServiceId)
        {
            return string.Format(Resources.TokenIssuerNotTrustedFormat, issuerId, tokenServiceId);
        }

        public static string SignatureNotVerified(string issuerId)
        {
            return string.Format(Resources.SignatureNotVerifiedFormat, issuerId);
        }

        /// <summary>
        /// The target id goes into {0} and the token service id into {1}.
        /// </summary>
        public static string NotForService(string targetId, string tokenServiceId)
        {
            return string.Format(Resources.NotForServiceFormat, targetId, tokenServiceId);
        }

        /// <summary>
        /// A null id is formatted by string.Format as an empty string, not an error.
        /// </summary>
        public static string RelyingPartyNoEncipherCert(string relyingPartyId)
        {
            return string.Format(Resources.RelyingPartyNoEncipherCertFormat, relyingPartyId);
        }
    }
}
